// Stand-in for the phone platform: System.Windows.Controls.ItemCollection, the items of an ItemsControl.
using System.Collections.ObjectModel;

namespace System.Windows.Controls
{
	/// <summary>
	/// Items that are elements become children of the ItemsControl; other items are only kept.
	/// </summary>
	public sealed class ItemCollection : Collection<object>
	{
		private readonly ItemsControl _owner;

		internal ItemCollection(ItemsControl owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, object item)
		{
			if (item is UIElement element)
			{
				_owner.AttachChild(element);
			}
			base.InsertItem(index, item);
			_owner.OnItemsChanged();
		}

		protected override void SetItem(int index, object item)
		{
			object old = this[index];
			if (old == item)
			{
				return;
			}
			if (item is UIElement element)
			{
				_owner.AttachChild(element);
			}
			base.SetItem(index, item);
			_owner.DetachChild(old as UIElement);
			_owner.OnItemsChanged();
		}

		protected override void RemoveItem(int index)
		{
			object old = this[index];
			base.RemoveItem(index);
			_owner.DetachChild(old as UIElement);
			_owner.OnItemsChanged();
		}

		protected override void ClearItems()
		{
			object[] old = new object[Count];
			CopyTo(old, 0);
			base.ClearItems();
			foreach (object item in old)
			{
				_owner.DetachChild(item as UIElement);
			}
			_owner.OnItemsChanged();
		}
	}
}
