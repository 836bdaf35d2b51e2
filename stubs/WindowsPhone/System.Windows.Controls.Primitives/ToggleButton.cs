// Stand-in for the phone platform: System.Windows.Controls.Primitives.ToggleButton, a button that keeps a checked state.
namespace System.Windows.Controls.Primitives
{
	/// <summary>
	/// A click toggles IsChecked before Click is raised. Checked or Unchecked follows every change of IsChecked, from a
	/// click, from code or from XAML.
	/// </summary>
	public class ToggleButton : ButtonBase
	{
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));

		public event RoutedEventHandler Checked;

		public event RoutedEventHandler Unchecked;

		public bool? IsChecked
		{
			get { return (bool?)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		protected override void OnClick()
		{
			OnToggle();
			base.OnClick();
		}

		protected internal virtual void OnToggle()
		{
			IsChecked = IsChecked != true;
		}

		protected virtual void OnChecked(RoutedEventArgs e)
		{
			Checked?.Invoke(this, e);
		}

		protected virtual void OnUnchecked(RoutedEventArgs e)
		{
			Unchecked?.Invoke(this, e);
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
			else
			{
				button.OnUnchecked(args);
			}
		}
	}
}
