// Stand-in for the phone platform: System.Windows.Media.Animation.Timeline, the base of animations and storyboards.
namespace System.Windows.Media.Animation
{
	public abstract class Timeline : DependencyObject
	{
		public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration), typeof(Timeline), new PropertyMetadata(Duration.Automatic));
		public static readonly DependencyProperty AutoReverseProperty = DependencyProperty.Register("AutoReverse", typeof(bool), typeof(Timeline), new PropertyMetadata(false));
		public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.Register("RepeatBehavior", typeof(RepeatBehavior), typeof(Timeline), new PropertyMetadata(new RepeatBehavior(1.0)));

		public event EventHandler Completed;

		public Duration Duration
		{
			get { return (Duration)GetValue(DurationProperty); }
			set { SetValue(DurationProperty, value); }
		}

		/// <summary>
		/// When set the animation plays back to its start, so it leaves its start value (From, else the value it found).
		/// </summary>
		public bool AutoReverse
		{
			get { return (bool)GetValue(AutoReverseProperty); }
			set { SetValue(AutoReverseProperty, value); }
		}

		public RepeatBehavior RepeatBehavior
		{
			get { return (RepeatBehavior)GetValue(RepeatBehaviorProperty); }
			set { SetValue(RepeatBehaviorProperty, value); }
		}

		/// <summary>
		/// The value the animation leaves on its target when it ends, given the target's value before it; UnsetValue
		/// when it leaves the value as it is.
		/// </summary>
		internal virtual object GetFinalValue(object currentValue)
		{
			return DependencyProperty.UnsetValue;
		}

		internal void RaiseCompleted()
		{
			Completed?.Invoke(this, EventArgs.Empty);
		}
	}
}
