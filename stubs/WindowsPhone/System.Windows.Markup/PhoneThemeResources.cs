// Stand-in for the phone platform: the phone theme's resource keys as plain values (dark theme, blue accent, text styles).
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace System.Windows.Markup
{
	internal static class PhoneThemeResources
	{
		/// <summary>
		/// The font family entries are plain strings, whereas the platform's theme resources hold
		/// FontFamily objects for these keys.
		/// </summary>
		private static readonly Dictionary<string, Func<object>> s_values = new Dictionary<string, Func<object>>
		{
			{ "PhoneAccentColor", () => Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2) },
			{ "PhoneForegroundColor", () => Colors.White },
			{ "PhoneBackgroundColor", () => Colors.Black },
			{ "PhoneContrastForegroundColor", () => Colors.Black },
			{ "PhoneContrastBackgroundColor", () => Colors.White },
			{ "PhoneDisabledColor", () => Color.FromArgb(0x66, 0xFF, 0xFF, 0xFF) },
			{ "PhoneSubtleColor", () => Color.FromArgb(0x99, 0xFF, 0xFF, 0xFF) },
			{ "PhoneChromeColor", () => Color.FromArgb(0xFF, 0x1F, 0x1F, 0x1F) },
			{ "PhoneBorderColor", () => Color.FromArgb(0xBF, 0xFF, 0xFF, 0xFF) },
			{ "PhoneInactiveColor", () => Color.FromArgb(0x33, 0xFF, 0xFF, 0xFF) },
			{ "PhoneSemitransparentColor", () => Color.FromArgb(0xAA, 0x00, 0x00, 0x00) },
			{ "PhoneTextBoxColor", () => Color.FromArgb(0xBF, 0xFF, 0xFF, 0xFF) },
			{ "PhoneAccentBrush", () => new SolidColorBrush(Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2)) },
			{ "PhoneForegroundBrush", () => new SolidColorBrush(Colors.White) },
			{ "PhoneBackgroundBrush", () => new SolidColorBrush(Colors.Black) },
			{ "PhoneContrastForegroundBrush", () => new SolidColorBrush(Colors.Black) },
			{ "PhoneContrastBackgroundBrush", () => new SolidColorBrush(Colors.White) },
			{ "PhoneDisabledBrush", () => new SolidColorBrush(Color.FromArgb(0x66, 0xFF, 0xFF, 0xFF)) },
			{ "PhoneSubtleBrush", () => new SolidColorBrush(Color.FromArgb(0x99, 0xFF, 0xFF, 0xFF)) },
			{ "PhoneChromeBrush", () => new SolidColorBrush(Color.FromArgb(0xFF, 0x1F, 0x1F, 0x1F)) },
			{ "PhoneBorderBrush", () => new SolidColorBrush(Color.FromArgb(0xBF, 0xFF, 0xFF, 0xFF)) },
			{ "PhoneInactiveBrush", () => new SolidColorBrush(Color.FromArgb(0x33, 0xFF, 0xFF, 0xFF)) },
			{ "PhoneSemitransparentBrush", () => new SolidColorBrush(Color.FromArgb(0xAA, 0x00, 0x00, 0x00)) },
			{ "PhoneTextBoxBrush", () => new SolidColorBrush(Color.FromArgb(0xBF, 0xFF, 0xFF, 0xFF)) },
			{ "TransparentBrush", () => new SolidColorBrush(Colors.Transparent) },
			{ "PhoneFontSizeSmall", () => 18.667 },
			{ "PhoneFontSizeNormal", () => 20.0 },
			{ "PhoneFontSizeMedium", () => 22.667 },
			{ "PhoneFontSizeMediumLarge", () => 25.333 },
			{ "PhoneFontSizeLarge", () => 32.0 },
			{ "PhoneFontSizeExtraLarge", () => 42.667 },
			{ "PhoneFontSizeExtraExtraLarge", () => 72.0 },
			{ "PhoneFontSizeHuge", () => 186.667 },
			{ "PhoneFontFamilyNormal", () => "Segoe WP" },
			{ "PhoneFontFamilyLight", () => "Segoe WP Light" },
			{ "PhoneFontFamilySemiLight", () => "Segoe WP SemiLight" },
			{ "PhoneFontFamilySemiBold", () => "Segoe WP Semibold" },
			{ "PhoneHorizontalMargin", () => new Thickness(12, 0, 12, 0) },
			{ "PhoneVerticalMargin", () => new Thickness(0, 12, 0, 12) },
			{ "PhoneMargin", () => new Thickness(12) },
			{ "PhoneTouchTargetOverhang", () => new Thickness(12) },
			{ "PhoneBorderThickness", () => new Thickness(3) },
			{ "PhoneStrokeThickness", () => 3.0 },
			{ "PhoneTextNormalStyle", () => TextStyle("Segoe WP", 20.0, Colors.White) },
			{ "PhoneTextSubtleStyle", () => TextStyle("Segoe WP", 20.0, Color.FromArgb(0x99, 0xFF, 0xFF, 0xFF)) },
			{ "PhoneTextSmallStyle", () => TextStyle("Segoe WP", 18.667, Color.FromArgb(0x99, 0xFF, 0xFF, 0xFF)) },
			{ "PhoneTextAccentStyle", () => TextStyle("Segoe WP Semibold", 20.0, Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2)) },
			{ "PhoneTextLargeStyle", () => TextStyle("Segoe WP SemiLight", 32.0, Colors.White) },
			{ "PhoneTextExtraLargeStyle", () => TextStyle("Segoe WP SemiLight", 42.667, Colors.White) },
			{ "PhoneTextTitle1Style", () => TextStyle("Segoe WP SemiLight", 72.0, Colors.White) },
			{ "PhoneTextTitle2Style", () => TextStyle("Segoe WP", 32.0, Colors.White) },
			{ "PhoneTextTitle3Style", () => TextStyle("Segoe WP SemiLight", 22.667, Colors.White) },
		};

		/// <summary>
		/// Each call runs the entry's factory, so every lookup returns a new brush, style or
		/// thickness. The platform's theme resources are single objects held in a dictionary.
		/// </summary>
		internal static bool TryGet(string key, out object value)
		{
			if (s_values.TryGetValue(key, out Func<object> create))
			{
				value = create();
				return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// A TextBlock style of the theme: font, size, colour and the phone's horizontal margin.
		/// </summary>
		private static Style TextStyle(string fontFamily, double fontSize, Color foreground)
		{
			Style style = new Style(typeof(TextBlock));
			style.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new FontFamily(fontFamily)));
			style.Setters.Add(new Setter(TextBlock.FontSizeProperty, fontSize));
			style.Setters.Add(new Setter(TextBlock.ForegroundProperty, new SolidColorBrush(foreground)));
			style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(12, 0, 12, 0)));
			return style;
		}
	}
}
