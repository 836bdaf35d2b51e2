// Stand-in for the phone platform: System.Windows.Controls.Primitives.DragDeltaEventArgs and its handler.
namespace System.Windows.Controls.Primitives
{
	public delegate void DragDeltaEventHandler(object sender, DragDeltaEventArgs e);

	public sealed class DragDeltaEventArgs : RoutedEventArgs
	{
		public DragDeltaEventArgs(double horizontalChange, double verticalChange)
		{
			HorizontalChange = horizontalChange;
			VerticalChange = verticalChange;
		}

		public double HorizontalChange { get; }

		public double VerticalChange { get; }
	}
}
