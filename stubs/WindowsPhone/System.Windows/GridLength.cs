// Stand-in for the phone platform: System.Windows.GridLength and GridUnitType (row heights and column widths).
namespace System.Windows
{
	public enum GridUnitType
	{
		Auto = 0,
		Pixel = 1,
		Star = 2,
	}

	/// <summary>
	/// Unlike the platform's GridLength, this one lacks IsAuto, IsStar and IsAbsolute, and its
	/// ToString gives only the type name.
	/// </summary>
	public struct GridLength : IEquatable<GridLength>
	{
		private readonly double _value;
		private readonly GridUnitType _unitType;

		public GridLength(double pixels)
			: this(pixels, GridUnitType.Pixel)
		{
		}

		public GridLength(double value, GridUnitType type)
		{
			_value = type == GridUnitType.Auto ? 1.0 : value;
			_unitType = type;
		}

		public static GridLength Auto
		{
			get { return new GridLength(1.0, GridUnitType.Auto); }
		}

		public double Value
		{
			get { return _value; }
		}

		public GridUnitType GridUnitType
		{
			get { return _unitType; }
		}

		public bool Equals(GridLength other)
		{
			return _unitType == other._unitType && _value.Equals(other._value);
		}

		public override bool Equals(object obj)
		{
			return obj is GridLength other && Equals(other);
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode() ^ (int)_unitType;
		}

		public static bool operator ==(GridLength a, GridLength b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(GridLength a, GridLength b)
		{
			return !a.Equals(b);
		}
	}
}
