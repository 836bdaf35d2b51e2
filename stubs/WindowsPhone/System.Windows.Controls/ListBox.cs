// Stand-in for the phone platform: System.Windows.Controls.ListBox; its ListBoxItem items are selected by a tap.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
	public class ListBox : Selector
	{
		internal override void OnSelectionChanged(object oldItem, object newItem)
		{
			if (oldItem is ListBoxItem oldContainer)
			{
				oldContainer.IsSelected = false;
			}
			if (newItem is ListBoxItem newContainer)
			{
				newContainer.IsSelected = true;
			}
		}
	}
}
