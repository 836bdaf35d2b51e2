// Stand-in for the phone platform: Microsoft.Phone.Controls.TiltEffect (toolkit); nothing is drawn, so the setting is only kept.
using System.Windows;

namespace Microsoft.Phone.Controls
{
	public static class TiltEffect
	{
		public static readonly DependencyProperty IsTiltEnabledProperty = DependencyProperty.RegisterAttached("IsTiltEnabled", typeof(bool), typeof(TiltEffect), new PropertyMetadata(false));

		public static bool GetIsTiltEnabled(DependencyObject source)
		{
			return (bool)source.GetValue(IsTiltEnabledProperty);
		}

		public static void SetIsTiltEnabled(DependencyObject source, bool value)
		{
			source.SetValue(IsTiltEnabledProperty, value);
		}
	}
}
