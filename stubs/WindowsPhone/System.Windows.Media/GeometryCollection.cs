// Stand-in for the phone platform: System.Windows.Media.GeometryCollection, the children of a GeometryGroup.
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
	public sealed class GeometryCollection : Collection<Geometry>
	{
	}
}
