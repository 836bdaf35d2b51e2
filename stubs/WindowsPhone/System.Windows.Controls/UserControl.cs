// Stand-in for the phone platform: System.Windows.Controls.UserControl.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls
{
	[ContentProperty("Content")]
	public class UserControl : Control
	{
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(null, OnChildPropertyChanged));

		/// <summary>
		/// Content is public here, whereas the platform's UserControl declares it protected.
		/// </summary>
		public UIElement Content
		{
			get { return (UIElement)GetValue(ContentProperty); }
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
				UIElement child = Content;
				if (child != null)
				{
					yield return child;
				}
			}
		}
	}
}
