// Stand-in for the phone platform: System.Windows.Media.RectangleGeometry.
namespace System.Windows.Media
{
	/// <summary>
	/// No RadiusX or RadiusY, unlike the platform, so corners stay square.
	/// </summary>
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

		internal override bool LocalContains(Point point)
		{
			Rect rect = Rect;
			return point.X >= rect.X && point.Y >= rect.Y && point.X < rect.X + rect.Width && point.Y < rect.Y + rect.Height;
		}
	}
}
