// Stand-in for the phone platform: System.Windows.Media.Colors, the named colours used (also the colour names XAML accepts).
namespace System.Windows.Media
{
	public sealed class Colors
	{
		private Colors()
		{
		}

		public static Color Black
		{
			get { return Color.FromArgb(0xFF, 0x00, 0x00, 0x00); }
		}

		public static Color Transparent
		{
			get { return Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF); }
		}

		public static Color White
		{
			get { return Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF); }
		}
	}
}
