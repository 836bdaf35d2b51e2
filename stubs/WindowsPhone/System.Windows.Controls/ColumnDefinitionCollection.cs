// Stand-in for the phone platform: System.Windows.Controls.ColumnDefinitionCollection, the columns of a grid.
using System.Collections.ObjectModel;

namespace System.Windows.Controls
{
	public sealed class ColumnDefinitionCollection : Collection<ColumnDefinition>
	{
		internal ColumnDefinitionCollection()
		{
		}
	}
}
