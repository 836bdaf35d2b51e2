// Stand-in for the phone platform: System.Windows.Controls.Primitives.Selector, an ItemsControl with one selected item.
namespace System.Windows.Controls.Primitives
{
	/// <summary>
	/// SelectedIndex and SelectedItem follow each other; every change raises SelectionChanged. Removing the selected
	/// item clears the selection.
	/// </summary>
	public abstract class Selector : ItemsControl
	{
		/// <summary>
		/// Plain fields in this stub, unlike the platform's Selector, where SelectedIndex and
		/// SelectedItem are dependency properties that bindings and styles can set.
		/// </summary>
		private int _selectedIndex = -1;
		private object _selectedItem;

		public event SelectionChangedEventHandler SelectionChanged;

		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				if (value < -1 || value >= Items.Count)
				{
					throw new ArgumentOutOfRangeException(nameof(value));
				}
				Select(value);
			}
		}

		public object SelectedItem
		{
			get { return _selectedItem; }
			set { Select(value == null ? -1 : Items.IndexOf(value)); }
		}

		internal override void OnItemsChanged()
		{
			if (_selectedItem != null)
			{
				int index = Items.IndexOf(_selectedItem);
				if (index < 0)
				{
					Select(-1);
				}
				else
				{
					_selectedIndex = index;
				}
			}
		}

		internal virtual void OnSelectionChanged(object oldItem, object newItem)
		{
		}

		private void Select(int index)
		{
			object oldItem = _selectedItem;
			object newItem = index < 0 ? null : Items[index];
			_selectedIndex = index;
			if (Equals(oldItem, newItem))
			{
				return;
			}
			_selectedItem = newItem;
			OnSelectionChanged(oldItem, newItem);
			object[] removed = oldItem == null ? new object[0] : new[] { oldItem };
			object[] added = newItem == null ? new object[0] : new[] { newItem };
			SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
		}
	}
}
