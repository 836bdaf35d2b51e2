// Stand-in for the phone platform: System.Windows.Media.PathSegmentCollection, the segments of a figure.
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
	public sealed class PathSegmentCollection : Collection<PathSegment>
	{
	}
}
