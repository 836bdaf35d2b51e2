// Stand-in for the phone platform: System.Windows.Media.TransformCollection.
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
	public sealed class TransformCollection : Collection<Transform>
	{
	}
}
