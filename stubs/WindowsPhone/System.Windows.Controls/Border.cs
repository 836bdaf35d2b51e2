// Stand-in for the phone platform: System.Windows.Controls.Border (never drawn; holds one child, its brushes and thicknesses are kept).
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
	/// <summary>
	/// Unlike the platform's Border, this stub has no BorderBrush or CornerRadius property.
	/// </summary>
	[ContentProperty("Child")]
	public sealed class Border : FrameworkElement
	{
		public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), new PropertyMetadata(null, OnChildPropertyChanged));
		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), new PropertyMetadata(null));
		public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Border), new PropertyMetadata(new Thickness()));
		public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Border), new PropertyMetadata(new Thickness()));

		public UIElement Child
		{
			get { return (UIElement)GetValue(ChildProperty); }
			set { SetValue(ChildProperty, value); }
		}

		public Brush Background
		{
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
		}

		public Thickness BorderThickness
		{
			get { return (Thickness)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
		}

		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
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
