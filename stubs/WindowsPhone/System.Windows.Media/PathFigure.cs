// Stand-in for the phone platform: System.Windows.Media.PathFigure, a start point and segments.
using System.Windows.Markup;

namespace System.Windows.Media
{
	/// <summary>
	/// Has no IsClosed or IsFilled property, unlike the platform's PathFigure.
	/// </summary>
	[ContentProperty("Segments")]
	public sealed class PathFigure : DependencyObject
	{
		public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register("StartPoint", typeof(Point), typeof(PathFigure), new PropertyMetadata(new Point()));

		private PathSegmentCollection _segments = new PathSegmentCollection();

		public Point StartPoint
		{
			get { return (Point)GetValue(StartPointProperty); }
			set { SetValue(StartPointProperty, value); }
		}

		public PathSegmentCollection Segments
		{
			get { return _segments; }
			set { _segments = value ?? new PathSegmentCollection(); }
		}

		internal Rect GetBounds()
		{
			Point start = StartPoint;
			Rect bounds = new Rect(start.X, start.Y, 0, 0);
			foreach (PathSegment segment in _segments)
			{
				foreach (Point point in segment.BoundingPoints)
				{
					bounds.Union(new Rect(point.X, point.Y, 0, 0));
				}
			}
			return bounds;
		}
	}
}
