// Stand-in for the phone platform: System.Windows.Size.
using System.Globalization;

namespace System.Windows
{
	public struct Size : IEquatable<Size>
	{
		/// <summary>
		/// A negative width or height is kept here, while the platform's Size throws
		/// ArgumentException for it.
		/// </summary>
		public Size(double width, double height)
		{
			Width = width;
			Height = height;
		}

		public double Width { get; set; }

		public double Height { get; set; }

		public bool Equals(Size other)
		{
			return Width.Equals(other.Width) && Height.Equals(other.Height);
		}

		public override bool Equals(object obj)
		{
			return obj is Size other && Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(Width, Height);
		}

		public static bool operator ==(Size a, Size b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Size a, Size b)
		{
			return !a.Equals(b);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height);
		}
	}
}
