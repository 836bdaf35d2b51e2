// Stand-in for the phone platform: System.Windows.Media.PathSegment, one piece of a path figure.
using System.Collections.Generic;

namespace System.Windows.Media
{
	public abstract class PathSegment : DependencyObject
	{
		/// <summary>
		/// The points the segment passes through or is bounded by.
		/// </summary>
		internal abstract IEnumerable<Point> BoundingPoints { get; }
	}
}
