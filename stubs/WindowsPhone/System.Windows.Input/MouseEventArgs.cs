// Stand-in for the phone platform: System.Windows.Input.MouseEventArgs and MouseEventHandler.
namespace System.Windows.Input
{
	public delegate void MouseEventHandler(object sender, MouseEventArgs e);

	public class MouseEventArgs : RoutedEventArgs
	{
		private readonly Point _rootPosition;

		internal MouseEventArgs(Point rootPosition)
		{
			_rootPosition = rootPosition;
		}

		public Point GetPosition(UIElement relativeTo)
		{
			return UIElement.FromRoot(_rootPosition, relativeTo);
		}
	}
}
