// Stand-in for the phone platform: System.Windows.Media.PathGeometry (kept, never drawn; its bounds come from its points,
// and as a clip it holds the points inside the polygons through them, even-odd).
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Media
{
	[ContentProperty("Figures")]
	public sealed class PathGeometry : Geometry
	{
		private PathFigureCollection _figures = new PathFigureCollection();

		public PathFigureCollection Figures
		{
			get { return _figures; }
			set { _figures = value ?? new PathFigureCollection(); }
		}

		internal override Rect LocalBounds
		{
			get
			{
				Rect bounds = Rect.Empty;
				foreach (PathFigure figure in _figures)
				{
					bounds.Union(figure.GetBounds());
				}
				return bounds;
			}
		}

		internal override bool LocalContains(Point point)
		{
			bool inside = false;
			foreach (PathFigure figure in _figures)
			{
				// The figure is filled as if closed: its last point joins its start.
				Point last = figure.StartPoint;
				foreach (Point next in figure.Segments.SelectMany(segment => segment.BoundingPoints).Append(figure.StartPoint))
				{
					if ((last.Y > point.Y) != (next.Y > point.Y) && point.X < last.X + (point.Y - last.Y) * (next.X - last.X) / (next.Y - last.Y))
					{
						inside = !inside;
					}
					last = next;
				}
			}
			return inside;
		}
	}
}
