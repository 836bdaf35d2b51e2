// Stand-in for the phone platform: System.Windows.Controls.RowDefinition (kept; the grid is not laid out).
namespace System.Windows.Controls
{
	public sealed class RowDefinition : DependencyObject
	{
		public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(GridLength), typeof(RowDefinition), new PropertyMetadata(new GridLength(1.0, GridUnitType.Star)));

		public GridLength Height
		{
			get { return (GridLength)GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
		}
	}
}
