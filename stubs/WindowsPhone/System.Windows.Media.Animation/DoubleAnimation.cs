// Stand-in for the phone platform: System.Windows.Media.Animation.DoubleAnimation (From/To/By; only the end value is applied).
namespace System.Windows.Media.Animation
{
	public sealed class DoubleAnimation : Timeline
	{
		public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double?), typeof(DoubleAnimation), new PropertyMetadata(null));
		public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double?), typeof(DoubleAnimation), new PropertyMetadata(null));
		public static readonly DependencyProperty ByProperty = DependencyProperty.Register("By", typeof(double?), typeof(DoubleAnimation), new PropertyMetadata(null));
		public static readonly DependencyProperty EasingFunctionProperty = DependencyProperty.Register("EasingFunction", typeof(IEasingFunction), typeof(DoubleAnimation), new PropertyMetadata(null));

		public double? From
		{
			get { return (double?)GetValue(FromProperty); }
			set { SetValue(FromProperty, value); }
		}

		public double? To
		{
			get { return (double?)GetValue(ToProperty); }
			set { SetValue(ToProperty, value); }
		}

		public double? By
		{
			get { return (double?)GetValue(ByProperty); }
			set { SetValue(ByProperty, value); }
		}

		public IEasingFunction EasingFunction
		{
			get { return (IEasingFunction)GetValue(EasingFunctionProperty); }
			set { SetValue(EasingFunctionProperty, value); }
		}

		internal override object GetFinalValue(object currentValue)
		{
			// With AutoReverse and no From, this gives UnsetValue, whereas the platform animation
			// ends on the value it started from.
			if (AutoReverse)
			{
				double? from = From;
				return from.HasValue ? (object)from.Value : DependencyProperty.UnsetValue;
			}
			double? to = To;
			if (to.HasValue)
			{
				return to.Value;
			}
			double? by = By;
			if (by.HasValue)
			{
				return (From ?? Convert.ToDouble(currentValue)) + by.Value;
			}
			return DependencyProperty.UnsetValue;
		}
	}
}
