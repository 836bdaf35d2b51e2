// Stand-in for the phone platform: System.Windows.Controls.Canvas; Left/Top give a child's offset, ZIndex is kept.
namespace System.Windows.Controls
{
	public class Canvas : Panel
	{
		public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
		public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
		public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), new PropertyMetadata(0));

		public static double GetLeft(UIElement element)
		{
			return (double)element.GetValue(LeftProperty);
		}

		public static void SetLeft(UIElement element, double length)
		{
			element.SetValue(LeftProperty, length);
		}

		public static double GetTop(UIElement element)
		{
			return (double)element.GetValue(TopProperty);
		}

		public static void SetTop(UIElement element, double length)
		{
			element.SetValue(TopProperty, length);
		}

		public static int GetZIndex(UIElement element)
		{
			return (int)element.GetValue(ZIndexProperty);
		}

		public static void SetZIndex(UIElement element, int value)
		{
			element.SetValue(ZIndexProperty, value);
		}

		internal override Point GetChildOffset(UIElement child)
		{
			return new Point(GetLeft(child), GetTop(child));
		}
	}
}
