// Stand-in for the phone platform: System.Windows.Input.ManipulationDeltaEventArgs (the finger moved).
namespace System.Windows.Input
{
	public sealed class ManipulationDeltaEventArgs : RoutedEventArgs
	{
		internal ManipulationDeltaEventArgs(ManipulationDelta delta)
		{
			DeltaManipulation = delta;
		}

		/// <summary>
		/// The movement since the last delta, in the coordinates of the element the finger went down on.
		/// </summary>
		public ManipulationDelta DeltaManipulation { get; }

		public bool Handled
		{
			get { return IsHandled; }
			set { IsHandled = value; }
		}
	}
}
