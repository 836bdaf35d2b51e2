// Stand-in for the phone platform: System.Windows.Controls.Grid (its cells are not laid out).
namespace System.Windows.Controls
{
	public class Grid : Panel
	{
		public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
		public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));

		public static int GetRow(FrameworkElement element)
		{
			return (int)element.GetValue(RowProperty);
		}

		public static void SetRow(FrameworkElement element, int value)
		{
			element.SetValue(RowProperty, value);
		}

		public static int GetColumn(FrameworkElement element)
		{
			return (int)element.GetValue(ColumnProperty);
		}

		public static void SetColumn(FrameworkElement element, int value)
		{
			element.SetValue(ColumnProperty, value);
		}
	}
}
