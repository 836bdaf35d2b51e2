// Stand-in for the phone platform: System.Windows.Controls.Primitives.ToggleButton, a button that keeps a checked state.
namespace System.Windows.Controls.Primitives
{
	/// <summary>
	/// A click toggles IsChecked (false, true, and null too when IsThreeState) before Click is raised. Checked, Unchecked
	/// and Indeterminate follow every change of IsChecked, from a click, from code or from XAML.
	/// </summary>
	public class ToggleButton : ButtonBase
	{
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));
		public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(ToggleButton), new PropertyMetadata(false));

		public event RoutedEventHandler Checked;

		public event RoutedEventHandler Unchecked;

		public event RoutedEventHandler Indeterminate;

		public bool? IsChecked
		{
			get { return (bool?)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		public bool IsThreeState
		{
			get { return (bool)GetValue(IsThreeStateProperty); }
			set { SetValue(IsThreeStateProperty, value); }
		}

		protected override void OnClick()
		{
			OnToggle();
			base.OnClick();
		}

		protected internal virtual void OnToggle()
		{
			bool? isChecked = IsChecked;
			if (isChecked == true)
			{
				IsChecked = IsThreeState ? (bool?)null : false;
			}
			else
			{
				IsChecked = isChecked.HasValue;
			}
		}

		protected virtual void OnChecked(RoutedEventArgs e)
		{
			Checked?.Invoke(this, e);
		}

		protected virtual void OnUnchecked(RoutedEventArgs e)
		{
			Unchecked?.Invoke(this, e);
		}

		protected virtual void OnIndeterminate(RoutedEventArgs e)
		{
			Indeterminate?.Invoke(this, e);
		}

		private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ToggleButton button = (ToggleButton)d;
			RoutedEventArgs args = new RoutedEventArgs { OriginalSource = button };
			bool? value = (bool?)e.NewValue;
			if (value == true)
			{
				button.OnChecked(args);
			}
			else if (value == false)
			{
				button.OnUnchecked(args);
			}
			else
			{
				button.OnIndeterminate(args);
			}
		}
	}
}
