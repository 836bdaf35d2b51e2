// Stand-in for the phone platform: System.Windows.Controls.UIElementCollection, the children of a panel.
using System.Collections.ObjectModel;

namespace System.Windows.Controls
{
	public sealed class UIElementCollection : Collection<UIElement>
	{
		private readonly UIElement _owner;

		internal UIElementCollection(UIElement owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, UIElement item)
		{
			CheckNewChild(item);
			base.InsertItem(index, item);
			_owner.AttachChild(item);
		}

		protected override void SetItem(int index, UIElement item)
		{
			UIElement old = this[index];
			if (old == item)
			{
				return;
			}
			CheckNewChild(item);
			base.SetItem(index, item);
			_owner.DetachChild(old);
			_owner.AttachChild(item);
		}

		protected override void RemoveItem(int index)
		{
			UIElement old = this[index];
			base.RemoveItem(index);
			_owner.DetachChild(old);
		}

		protected override void ClearItems()
		{
			UIElement[] old = new UIElement[Count];
			CopyTo(old, 0);
			base.ClearItems();
			foreach (UIElement child in old)
			{
				_owner.DetachChild(child);
			}
		}

		private static void CheckNewChild(UIElement item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}
			if (item.ParentElement != null)
			{
				throw new InvalidOperationException("Element is already the child of another element.");
			}
		}
	}
}
