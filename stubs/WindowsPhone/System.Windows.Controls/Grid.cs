// Stand-in for the phone platform: System.Windows.Controls.Grid (rows, columns and cells kept; a child sits at the top
// of its row, columns are not laid out).
using System.Linq;

namespace System.Windows.Controls
{
	public class Grid : Panel
	{
		public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
		public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
		public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
		public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

		private readonly RowDefinitionCollection _rowDefinitions = new RowDefinitionCollection();
		private readonly ColumnDefinitionCollection _columnDefinitions = new ColumnDefinitionCollection();

		public RowDefinitionCollection RowDefinitions
		{
			get { return _rowDefinitions; }
		}

		public ColumnDefinitionCollection ColumnDefinitions
		{
			get { return _columnDefinitions; }
		}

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

		public static int GetRowSpan(FrameworkElement element)
		{
			return (int)element.GetValue(RowSpanProperty);
		}

		public static void SetRowSpan(FrameworkElement element, int value)
		{
			element.SetValue(RowSpanProperty, value);
		}

		public static int GetColumnSpan(FrameworkElement element)
		{
			return (int)element.GetValue(ColumnSpanProperty);
		}

		public static void SetColumnSpan(FrameworkElement element, int value)
		{
			element.SetValue(ColumnSpanProperty, value);
		}

		/// <summary>
		/// The top of the child's row: rows above it take their fixed heights, star rows share what the fixed rows leave of
		/// the grid's height, auto rows take nothing (nothing is measured).
		/// </summary>
		internal override Point GetChildOffset(UIElement child)
		{
			int row = child is FrameworkElement element ? Math.Min(GetRow(element), _rowDefinitions.Count) : 0;
			double fixedHeight = _rowDefinitions.Where(r => r.Height.GridUnitType == GridUnitType.Pixel).Sum(r => r.Height.Value);
			double stars = _rowDefinitions.Where(r => r.Height.GridUnitType == GridUnitType.Star).Sum(r => r.Height.Value);
			double top = 0;
			foreach (RowDefinition above in _rowDefinitions.Take(row))
			{
				GridLength height = above.Height;
				top += height.GridUnitType == GridUnitType.Pixel ? height.Value
					: height.GridUnitType == GridUnitType.Star && ActualHeight > fixedHeight ? (ActualHeight - fixedHeight) * height.Value / stars : 0;
			}
			return new Point(0, top);
		}
	}
}
