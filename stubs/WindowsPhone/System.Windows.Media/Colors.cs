// Stand-in for the phone platform: System.Windows.Media.Colors, the named colours Silverlight has.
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

		public static Color Blue
		{
			get { return Color.FromArgb(0xFF, 0x00, 0x00, 0xFF); }
		}

		public static Color Brown
		{
			get { return Color.FromArgb(0xFF, 0xA5, 0x2A, 0x2A); }
		}

		public static Color Cyan
		{
			get { return Color.FromArgb(0xFF, 0x00, 0xFF, 0xFF); }
		}

		public static Color DarkGray
		{
			get { return Color.FromArgb(0xFF, 0xA9, 0xA9, 0xA9); }
		}

		public static Color Gray
		{
			get { return Color.FromArgb(0xFF, 0x80, 0x80, 0x80); }
		}

		public static Color Green
		{
			get { return Color.FromArgb(0xFF, 0x00, 0x80, 0x00); }
		}

		public static Color LightGray
		{
			get { return Color.FromArgb(0xFF, 0xD3, 0xD3, 0xD3); }
		}

		public static Color Magenta
		{
			get { return Color.FromArgb(0xFF, 0xFF, 0x00, 0xFF); }
		}

		public static Color Orange
		{
			get { return Color.FromArgb(0xFF, 0xFF, 0xA5, 0x00); }
		}

		public static Color Purple
		{
			get { return Color.FromArgb(0xFF, 0x80, 0x00, 0x80); }
		}

		public static Color Red
		{
			get { return Color.FromArgb(0xFF, 0xFF, 0x00, 0x00); }
		}

		public static Color Transparent
		{
			get { return Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF); }
		}

		public static Color White
		{
			get { return Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF); }
		}

		public static Color Yellow
		{
			get { return Color.FromArgb(0xFF, 0xFF, 0xFF, 0x00); }
		}
	}
}
