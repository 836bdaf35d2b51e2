// Stand-in for the phone platform: Microsoft.Phone.Shell.SystemTray; there is no status bar, so the setting is only kept.
using System.Windows;

namespace Microsoft.Phone.Shell
{
	public static class SystemTray
	{
		public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));

		public static bool GetIsVisible(DependencyObject element)
		{
			return (bool)element.GetValue(IsVisibleProperty);
		}

		public static void SetIsVisible(DependencyObject element, bool isVisible)
		{
			element.SetValue(IsVisibleProperty, isVisible);
		}
	}
}
