// Stand-in for the phone platform: System.Windows.Media.Color (ARGB bytes).
using System.Globalization;

namespace System.Windows.Media
{
	public struct Color : IEquatable<Color>
	{
		public byte A { get; set; }

		public byte R { get; set; }

		public byte G { get; set; }

		public byte B { get; set; }

		public static Color FromArgb(byte a, byte r, byte g, byte b)
		{
			return new Color { A = a, R = r, G = g, B = b };
		}

		public bool Equals(Color other)
		{
			return A == other.A && R == other.R && G == other.G && B == other.B;
		}

		public override bool Equals(object obj)
		{
			return obj is Color other && Equals(other);
		}

		public override int GetHashCode()
		{
			return (A << 24) | (R << 16) | (G << 8) | B;
		}

		public static bool operator ==(Color a, Color b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Color a, Color b)
		{
			return !a.Equals(b);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
		}
	}
}
