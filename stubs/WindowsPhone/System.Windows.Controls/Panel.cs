// Stand-in for the phone platform: System.Windows.Controls.Panel, an element with Children.
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
	[ContentProperty("Children")]
	public abstract class Panel : FrameworkElement
	{
		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), new PropertyMetadata(null));

		private readonly UIElementCollection _children;

		protected Panel()
		{
			_children = new UIElementCollection(this);
		}

		public Brush Background
		{
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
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
