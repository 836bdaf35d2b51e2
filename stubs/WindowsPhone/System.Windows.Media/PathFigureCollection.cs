// Stand-in for the phone platform: System.Windows.Media.PathFigureCollection, the figures of a path geometry.
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
	public sealed class PathFigureCollection : Collection<PathFigure>
	{
	}
}
