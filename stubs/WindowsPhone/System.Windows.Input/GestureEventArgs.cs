// Stand-in for the phone platform: System.Windows.Input.GestureEventArgs (the Tap event).
namespace System.Windows.Input
{
	public class GestureEventArgs : RoutedEventArgs
	{
		private readonly Point _rootPosition;

		internal GestureEventArgs(Point rootPosition)
		{
			_rootPosition = rootPosition;
		}

		public bool Handled
		{
			get { return IsHandled; }
			set { IsHandled = value; }
		}

		public Point GetPosition(UIElement relativeTo)
		{
			return UIElement.FromRoot(_rootPosition, relativeTo);
		}
	}
}
