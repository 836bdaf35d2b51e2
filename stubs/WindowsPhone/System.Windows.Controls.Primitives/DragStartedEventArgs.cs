// Stand-in for the phone platform: System.Windows.Controls.Primitives.DragStartedEventArgs and its handler.
namespace System.Windows.Controls.Primitives
{
	public delegate void DragStartedEventHandler(object sender, DragStartedEventArgs e);

	public sealed class DragStartedEventArgs : RoutedEventArgs
	{
		public DragStartedEventArgs(double horizontalOffset, double verticalOffset)
		{
			HorizontalOffset = horizontalOffset;
			VerticalOffset = verticalOffset;
		}

		public double HorizontalOffset { get; }

		public double VerticalOffset { get; }
	}
}
