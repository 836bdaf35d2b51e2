// Stand-in for the phone platform: System.Windows.Media.Animation.TimelineCollection.
using System.Collections.ObjectModel;

namespace System.Windows.Media.Animation
{
	public sealed class TimelineCollection : Collection<Timeline>
	{
	}
}
