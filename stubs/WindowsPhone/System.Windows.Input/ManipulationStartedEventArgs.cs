// Stand-in for the phone platform: System.Windows.Input.ManipulationStartedEventArgs (a finger went down on the element).
namespace System.Windows.Input
{
	public sealed class ManipulationStartedEventArgs : RoutedEventArgs
	{
		internal ManipulationStartedEventArgs()
		{
		}

		public bool Handled
		{
			get { return IsHandled; }
			set { IsHandled = value; }
		}
	}
}
