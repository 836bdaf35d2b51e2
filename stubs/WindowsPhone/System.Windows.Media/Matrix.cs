// Stand-in for the phone platform: System.Windows.Media.Matrix, a 2x3 affine matrix applied to row vectors.
namespace System.Windows.Media
{
	/// <summary>
	/// Unlike the platform struct, this one has no IsIdentity property and no == or != operators.
	/// </summary>
	public struct Matrix
	{
		private static readonly Matrix s_identity = new Matrix(1, 0, 0, 1, 0, 0);

		public Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
		{
			M11 = m11;
			M12 = m12;
			M21 = m21;
			M22 = m22;
			OffsetX = offsetX;
			OffsetY = offsetY;
		}

		public static Matrix Identity
		{
			get { return s_identity; }
		}

		public double M11 { get; set; }

		public double M12 { get; set; }

		public double M21 { get; set; }

		public double M22 { get; set; }

		public double OffsetX { get; set; }

		public double OffsetY { get; set; }

		public Point Transform(Point point)
		{
			return new Point(point.X * M11 + point.Y * M21 + OffsetX, point.X * M12 + point.Y * M22 + OffsetY);
		}

		/// <summary>
		/// The matrix that applies <paramref name="first"/> and then <paramref name="second"/>.
		/// </summary>
		internal static Matrix Multiply(Matrix first, Matrix second)
		{
			return new Matrix(
				first.M11 * second.M11 + first.M12 * second.M21,
				first.M11 * second.M12 + first.M12 * second.M22,
				first.M21 * second.M11 + first.M22 * second.M21,
				first.M21 * second.M12 + first.M22 * second.M22,
				first.OffsetX * second.M11 + first.OffsetY * second.M21 + second.OffsetX,
				first.OffsetX * second.M12 + first.OffsetY * second.M22 + second.OffsetY);
		}

		internal static Matrix CreateTranslation(double x, double y)
		{
			return new Matrix(1, 0, 0, 1, x, y);
		}

		internal static Matrix CreateScale(double scaleX, double scaleY, double centerX, double centerY)
		{
			return new Matrix(scaleX, 0, 0, scaleY, centerX - scaleX * centerX, centerY - scaleY * centerY);
		}

		/// <summary>
		/// A clockwise rotation on screen (y grows downwards) by <paramref name="angle"/> degrees about the centre.
		/// </summary>
		internal static Matrix CreateRotation(double angle, double centerX, double centerY)
		{
			double radians = angle * Math.PI / 180.0;
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);
			Matrix rotation = new Matrix(cos, sin, -sin, cos, 0, 0);
			return Multiply(Multiply(CreateTranslation(-centerX, -centerY), rotation), CreateTranslation(centerX, centerY));
		}

		internal Matrix Invert()
		{
			double determinant = M11 * M22 - M12 * M21;
			if (determinant == 0)
			{
				throw new InvalidOperationException("The transform cannot be inverted.");
			}
			double m11 = M22 / determinant;
			double m12 = -M12 / determinant;
			double m21 = -M21 / determinant;
			double m22 = M11 / determinant;
			return new Matrix(m11, m12, m21, m22, -(OffsetX * m11 + OffsetY * m21), -(OffsetX * m12 + OffsetY * m22));
		}
	}
}
