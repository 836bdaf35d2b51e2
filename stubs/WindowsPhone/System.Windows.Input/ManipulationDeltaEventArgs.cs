// Stand-in for the phone platform: System.Windows.Input.ManipulationDeltaEventArgs (the finger moved).
namespace System.Windows.Input
{
	public sealed class ManipulationDeltaEventArgs : RoutedEventArgs
	{
		internal ManipulationDeltaEventArgs(UIElement container, Point origin, ManipulationDelta delta, ManipulationDelta cumulative)
		{
			ManipulationContainer = container;
			ManipulationOrigin = origin;
			DeltaManipulation = delta;
			CumulativeManipulation = cumulative;
		}

		public UIElement ManipulationContainer { get; }

		public Point ManipulationOrigin { get; }

		/// <summary>
		/// The movement since the last delta.
		/// </summary>
		public ManipulationDelta DeltaManipulation { get; }

		/// <summary>
		/// The movement since the finger went down.
		/// </summary>
		public ManipulationDelta CumulativeManipulation { get; }

		public bool Handled
		{
			get { return IsHandled; }
			set { IsHandled = value; }
		}
	}
}
