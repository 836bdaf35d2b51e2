// Stand-in for the phone platform: System.Windows.Media.Transform, an affine transform given by a matrix.
namespace System.Windows.Media
{
	public abstract class Transform : GeneralTransform
	{
		public override GeneralTransform Inverse
		{
			get { return new MatrixTransform { Matrix = Value.Invert() }; }
		}

		/// <summary>
		/// The current matrix of the transform, built from its properties.
		/// </summary>
		internal abstract Matrix Value { get; }

		internal override Point TransformPoint(Point point)
		{
			return Value.Transform(point);
		}
	}
}
