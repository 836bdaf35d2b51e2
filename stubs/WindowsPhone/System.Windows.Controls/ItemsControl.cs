// Stand-in for the phone platform: System.Windows.Controls.ItemsControl, a control showing a list of items (no item containers are generated).
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls
{
	[ContentProperty("Items")]
	public class ItemsControl : Control
	{
		private readonly ItemCollection _items;

		public ItemsControl()
		{
			_items = new ItemCollection(this);
		}

		public ItemCollection Items
		{
			get { return _items; }
		}

		internal override IEnumerable<UIElement> LogicalChildren
		{
			get
			{
				foreach (UIElement element in base.LogicalChildren)
				{
					yield return element;
				}
				foreach (object item in _items)
				{
					if (item is UIElement element)
					{
						yield return element;
					}
				}
			}
		}

		internal virtual void OnItemsChanged()
		{
		}
	}
}
