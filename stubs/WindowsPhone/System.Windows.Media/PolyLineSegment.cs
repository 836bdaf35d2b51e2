// Stand-in for the phone platform: System.Windows.Media.PolyLineSegment, straight lines through points.
using System.Collections.Generic;

namespace System.Windows.Media
{
	public sealed class PolyLineSegment : PathSegment
	{
		private PointCollection _points = new PointCollection();

		public PointCollection Points
		{
			get { return _points; }
			set { _points = value ?? new PointCollection(); }
		}

		internal override IEnumerable<Point> BoundingPoints
		{
			get { return _points; }
		}
	}
}
