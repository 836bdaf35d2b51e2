// Stand-in for the phone platform: System.Windows.Media.PointCollection.
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
	public sealed class PointCollection : Collection<Point>
	{
	}
}
