// Stand-in for the phone platform: System.Windows.Input.ManipulationStartedEventArgs (a finger went down on the element).
namespace System.Windows.Input
{
	public sealed class ManipulationStartedEventArgs : RoutedEventArgs
	{
		internal ManipulationStartedEventArgs(UIElement container, Point origin)
		{
			ManipulationContainer = container;
			ManipulationOrigin = origin;
		}

		public UIElement ManipulationContainer { get; }

		/// <summary>
		/// Where the finger went down, in the container's coordinates.
		/// </summary>
		public Point ManipulationOrigin { get; }

		public bool Handled
		{
			get { return IsHandled; }
			set { IsHandled = value; }
		}
	}
}
