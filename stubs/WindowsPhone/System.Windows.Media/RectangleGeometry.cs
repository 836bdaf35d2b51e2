// Stand-in for the phone platform: System.Windows.Media.RectangleGeometry.
namespace System.Windows.Media
{
	public sealed class RectangleGeometry : Geometry
	{
		public static readonly DependencyProperty RectProperty = DependencyProperty.Register("Rect", typeof(Rect), typeof(RectangleGeometry), new PropertyMetadata(new Rect()));

		public Rect Rect
		{
			get { return (Rect)GetValue(RectProperty); }
			set { SetValue(RectProperty, value); }
		}

		internal override Rect LocalBounds
		{
			get { return Rect; }
		}
	}
}
