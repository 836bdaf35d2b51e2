// Stand-in for the phone platform: System.Windows.Controls.Panel, an element with Children.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls
{
	[ContentProperty("Children")]
	public abstract class Panel : FrameworkElement
	{
		private readonly UIElementCollection _children;

		protected Panel()
		{
			_children = new UIElementCollection(this);
		}

		public UIElementCollection Children
		{
			get { return _children; }
		}

		internal override IEnumerable<UIElement> LogicalChildren
		{
			get { return _children; }
		}
	}
}
