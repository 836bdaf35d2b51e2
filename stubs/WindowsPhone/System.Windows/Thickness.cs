// Stand-in for the phone platform: System.Windows.Thickness.
using System.Globalization;

namespace System.Windows
{
	public struct Thickness : IEquatable<Thickness>
	{
		public Thickness(double uniformLength)
			: this(uniformLength, uniformLength, uniformLength, uniformLength)
		{
		}

		public Thickness(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; set; }

		public double Top { get; set; }

		public double Right { get; set; }

		public double Bottom { get; set; }

		public bool Equals(Thickness other)
		{
			return Left.Equals(other.Left) && Top.Equals(other.Top) && Right.Equals(other.Right) && Bottom.Equals(other.Bottom);
		}

		public override bool Equals(object obj)
		{
			return obj is Thickness other && Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(Left, Top, Right, Bottom);
		}

		public static bool operator ==(Thickness a, Thickness b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Thickness a, Thickness b)
		{
			return !a.Equals(b);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom);
		}
	}
}
