// Stand-in for the phone platform: Microsoft.Xna.Framework.Vector2, a point or offset of two floats.
using System;

namespace Microsoft.Xna.Framework
{
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public static Vector2 Zero
		{
			get { return new Vector2(); }
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X - b.X, a.Y - b.Y);
		}

		public static bool operator ==(Vector2 a, Vector2 b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Vector2 a, Vector2 b)
		{
			return !a.Equals(b);
		}

		public bool Equals(Vector2 other)
		{
			return X == other.X && Y == other.Y;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector2 other && Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y);
		}

		public override string ToString()
		{
			return "{X:" + X + " Y:" + Y + "}";
		}
	}
}
