// Stand-in for the phone platform: System.Windows.Controls.ColumnDefinition (kept; the grid is not laid out).
namespace System.Windows.Controls
{
	public sealed class ColumnDefinition : DependencyObject
	{
		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(GridLength), typeof(ColumnDefinition), new PropertyMetadata(new GridLength(1.0, GridUnitType.Star)));

		public GridLength Width
		{
			get { return (GridLength)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}
	}
}
