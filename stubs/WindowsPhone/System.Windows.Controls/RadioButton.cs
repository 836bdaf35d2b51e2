// Stand-in for the phone platform: System.Windows.Controls.RadioButton, checked by a click and unchecking its group.
using System.Collections.Generic;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
	/// <summary>
	/// A click checks the button (a checked one stays checked). When a radio button becomes checked, by a click or from
	/// code, the other checked buttons of its group are unchecked: the group is the buttons with the same GroupName in
	/// the same element tree, or, without a GroupName, the buttons without one under the same parent.
	/// </summary>
	public class RadioButton : ToggleButton
	{
		public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(RadioButton), new PropertyMetadata(null));

		public string GroupName
		{
			get { return (string)GetValue(GroupNameProperty); }
			set { SetValue(GroupNameProperty, value); }
		}

		protected internal override void OnToggle()
		{
			IsChecked = true;
		}

		protected override void OnChecked(RoutedEventArgs e)
		{
			foreach (RadioButton other in FindGroup())
			{
				if (other != this && other.IsChecked == true)
				{
					other.IsChecked = false;
				}
			}
			base.OnChecked(e);
		}

		private List<RadioButton> FindGroup()
		{
			List<RadioButton> group = new List<RadioButton>();
			string groupName = GroupName;
			if (string.IsNullOrEmpty(groupName))
			{
				UIElement parent = ParentElement;
				if (parent != null)
				{
					foreach (UIElement child in parent.LogicalChildren)
					{
						if (child is RadioButton radio && string.IsNullOrEmpty(radio.GroupName))
						{
							group.Add(radio);
						}
					}
				}
				return group;
			}
			UIElement root = this;
			while (root.ParentElement != null)
			{
				root = root.ParentElement;
			}
			Collect(root, groupName, group);
			return group;
		}

		private static void Collect(UIElement element, string groupName, List<RadioButton> group)
		{
			if (element is RadioButton radio && radio.GroupName == groupName)
			{
				group.Add(radio);
			}
			foreach (UIElement child in element.LogicalChildren)
			{
				if (child.ParentElement == element)
				{
					Collect(child, groupName, group);
				}
			}
		}
	}
}
