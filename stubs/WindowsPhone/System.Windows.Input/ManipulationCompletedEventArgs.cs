// Stand-in for the phone platform: System.Windows.Input.ManipulationCompletedEventArgs (the finger was lifted).
namespace System.Windows.Input
{
	public sealed class ManipulationCompletedEventArgs : RoutedEventArgs
	{
		internal ManipulationCompletedEventArgs(UIElement container, Point origin, ManipulationDelta total)
		{
			ManipulationContainer = container;
			ManipulationOrigin = origin;
			TotalManipulation = total;
		}

		public UIElement ManipulationContainer { get; }

		public Point ManipulationOrigin { get; }

		public ManipulationDelta TotalManipulation { get; }

		public bool Handled
		{
			get { return IsHandled; }
			set { IsHandled = value; }
		}
	}
}
