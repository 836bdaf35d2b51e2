// Stand-in for the phone platform: System.Windows.Controls.Primitives.DragCompletedEventArgs and its handler.
namespace System.Windows.Controls.Primitives
{
	public delegate void DragCompletedEventHandler(object sender, DragCompletedEventArgs e);

	public sealed class DragCompletedEventArgs : RoutedEventArgs
	{
		public DragCompletedEventArgs(double horizontalChange, double verticalChange, bool canceled)
		{
			HorizontalChange = horizontalChange;
			VerticalChange = verticalChange;
			Canceled = canceled;
		}

		public double HorizontalChange { get; }

		public double VerticalChange { get; }

		public bool Canceled { get; }
	}
}
