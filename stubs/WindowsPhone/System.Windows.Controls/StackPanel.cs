// Stand-in for the phone platform: System.Windows.Controls.StackPanel (no layout: its children are not moved; Measure adds them up).
namespace System.Windows.Controls
{
	public class StackPanel : Panel
	{
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), new PropertyMetadata(Orientation.Vertical));

		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		/// <summary>
		/// The children's sizes added along the orientation (measured without a limit that way), the largest across it.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			bool horizontal = Orientation == Orientation.Horizontal;
			Size childAvailable = horizontal ? new Size(double.PositiveInfinity, availableSize.Height) : new Size(availableSize.Width, double.PositiveInfinity);
			double along = 0;
			double across = 0;
			foreach (UIElement child in Children)
			{
				child.Measure(childAvailable);
				Size desired = child.DesiredSize;
				along += horizontal ? desired.Width : desired.Height;
				across = Math.Max(across, horizontal ? desired.Height : desired.Width);
			}
			return horizontal ? new Size(along, across) : new Size(across, along);
		}
	}
}
