// Stand-in for the phone platform: System.Windows.Controls.RowDefinitionCollection, the rows of a grid.
using System.Collections.ObjectModel;

namespace System.Windows.Controls
{
	public sealed class RowDefinitionCollection : Collection<RowDefinition>
	{
		internal RowDefinitionCollection()
		{
		}
	}
}
