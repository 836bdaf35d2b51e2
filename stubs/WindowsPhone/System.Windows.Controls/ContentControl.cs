// Stand-in for the phone platform: System.Windows.Controls.ContentControl (an element content joins the tree).
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls
{
	[ContentProperty("Content")]
	public class ContentControl : Control
	{
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(null, OnChildPropertyChanged));

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		internal override IEnumerable<UIElement> LogicalChildren
		{
			get
			{
				foreach (UIElement element in base.LogicalChildren)
				{
					yield return element;
				}
				// Non-element content adds no element here; the platform shows it as text.
				if (Content is UIElement child)
				{
					yield return child;
				}
			}
		}
	}
}
