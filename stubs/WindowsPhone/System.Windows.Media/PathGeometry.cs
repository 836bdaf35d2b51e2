// Stand-in for the phone platform: System.Windows.Media.PathGeometry (kept, never drawn; its bounds come from its points).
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
	}
}
