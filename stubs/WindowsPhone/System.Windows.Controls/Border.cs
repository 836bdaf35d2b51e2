// Stand-in for the phone platform: System.Windows.Controls.Border (never drawn; holds one child).
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls
{
	[ContentProperty("Child")]
	public sealed class Border : FrameworkElement
	{
		public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), new PropertyMetadata(null, OnChildPropertyChanged));

		public UIElement Child
		{
			get { return (UIElement)GetValue(ChildProperty); }
			set { SetValue(ChildProperty, value); }
		}

		internal override IEnumerable<UIElement> LogicalChildren
		{
			get
			{
				UIElement child = Child;
				if (child != null)
				{
					yield return child;
				}
			}
		}
	}
}
