// Stand-in for the phone platform: System.Windows.SetterBaseCollection, the setters of a style.
using System.Collections.ObjectModel;

namespace System.Windows
{
	public sealed class SetterBaseCollection : Collection<SetterBase>
	{
	}
}
