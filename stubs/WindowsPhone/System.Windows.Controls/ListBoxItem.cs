// Stand-in for the phone platform: System.Windows.Controls.ListBoxItem, an item that a press and release selects.
using System.Windows.Input;

namespace System.Windows.Controls
{
	public class ListBoxItem : ContentControl
	{
		private bool _isPressed;
		private bool _isSelected;

		/// <summary>
		/// IsSelected is a plain field here, whereas the platform's ListBoxItem backs it with a
		/// dependency property.
		/// </summary>
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (_isSelected == value)
				{
					return;
				}
				_isSelected = value;
				if (ParentElement is ListBox listBox)
				{
					if (value)
					{
						listBox.SelectedItem = this;
					}
					else if (listBox.SelectedItem == this)
					{
						listBox.SelectedItem = null;
					}
				}
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (IsEnabled)
			{
				e.Handled = true;
				_isPressed = true;
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (!_isPressed)
			{
				return;
			}
			_isPressed = false;
			e.Handled = true;
			IsSelected = true;
		}
	}
}
