// Stand-in for the phone platform: System.Windows.Media.DoubleCollection (dash arrays).
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
	public sealed class DoubleCollection : Collection<double>
	{
	}
}
