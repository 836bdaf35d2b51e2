// Stand-in for the phone platform: System.Windows.Rect.
using System.Globalization;

namespace System.Windows
{
	public struct Rect : IEquatable<Rect>
	{
		/// <summary>
		/// A negative width or height is accepted here without a check, while the platform's Rect
		/// throws ArgumentException for either.
		/// </summary>
		public Rect(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public Rect(Point location, Size size)
			: this(location.X, location.Y, size.Width, size.Height)
		{
		}

		public double X { get; set; }

		public double Y { get; set; }

		public double Width { get; set; }

		public double Height { get; set; }

		/// <summary>
		/// The empty rectangle: it holds no point, and a union with it gives the other rectangle.
		/// </summary>
		public static Rect Empty
		{
			get { return new Rect { X = double.PositiveInfinity, Y = double.PositiveInfinity, Width = double.NegativeInfinity, Height = double.NegativeInfinity }; }
		}

		public bool IsEmpty
		{
			get { return Width < 0; }
		}

		public double Left
		{
			get { return X; }
		}

		public double Top
		{
			get { return Y; }
		}

		public double Right
		{
			get { return IsEmpty ? double.NegativeInfinity : X + Width; }
		}

		public double Bottom
		{
			get { return IsEmpty ? double.NegativeInfinity : Y + Height; }
		}

		public void Union(Rect rect)
		{
			if (IsEmpty)
			{
				this = rect;
			}
			else if (!rect.IsEmpty)
			{
				double left = Math.Min(Left, rect.Left);
				double top = Math.Min(Top, rect.Top);
				this = new Rect(left, top, Math.Max(Right, rect.Right) - left, Math.Max(Bottom, rect.Bottom) - top);
			}
		}

		public void Intersect(Rect rect)
		{
			double left = Math.Max(Left, rect.Left);
			double top = Math.Max(Top, rect.Top);
			double right = Math.Min(Right, rect.Right);
			double bottom = Math.Min(Bottom, rect.Bottom);
			this = IsEmpty || rect.IsEmpty || right < left || bottom < top ? Empty : new Rect(left, top, right - left, bottom - top);
		}

		public bool Equals(Rect other)
		{
			return X.Equals(other.X) && Y.Equals(other.Y) && Width.Equals(other.Width) && Height.Equals(other.Height);
		}

		public override bool Equals(object obj)
		{
			return obj is Rect other && Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y, Width, Height);
		}

		public static bool operator ==(Rect a, Rect b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Rect a, Rect b)
		{
			return !a.Equals(b);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height);
		}
	}
}
