// Stand-in for the phone platform: System.Windows.Input.TouchPointCollection.
using System.Collections.ObjectModel;

namespace System.Windows.Input
{
	public sealed class TouchPointCollection : Collection<TouchPoint>
	{
	}
}
