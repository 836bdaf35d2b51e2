// Stand-in for the phone platform: System.Windows.Controls.ContentPresenter, the place in a template that shows content.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls
{
	/// <summary>
	/// Holds its own Content like a ContentControl. The content of the templated control is not moved into it: that stays
	/// the control's child.
	/// </summary>
	[ContentProperty("Content")]
	public class ContentPresenter : FrameworkElement
	{
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), new PropertyMetadata(null, OnChildPropertyChanged));

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		internal override IEnumerable<UIElement> LogicalChildren
		{
			get
			{
				if (Content is UIElement child)
				{
					yield return child;
				}
			}
		}
	}
}
