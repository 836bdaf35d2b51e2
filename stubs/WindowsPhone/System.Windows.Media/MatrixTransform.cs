// Stand-in for the phone platform: System.Windows.Media.MatrixTransform (what TransformToVisual returns).
namespace System.Windows.Media
{
	public sealed class MatrixTransform : Transform
	{
		public static readonly DependencyProperty MatrixProperty = DependencyProperty.Register("Matrix", typeof(Matrix), typeof(MatrixTransform), new PropertyMetadata(Matrix.Identity));

		public Matrix Matrix
		{
			get { return (Matrix)GetValue(MatrixProperty); }
			set { SetValue(MatrixProperty, value); }
		}

		internal override Matrix Value
		{
			get { return Matrix; }
		}
	}
}
