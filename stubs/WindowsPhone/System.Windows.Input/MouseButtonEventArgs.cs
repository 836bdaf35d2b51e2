// Stand-in for the phone platform: System.Windows.Input.MouseButtonEventArgs and MouseButtonEventHandler.
namespace System.Windows.Input
{
	public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

	public sealed class MouseButtonEventArgs : MouseEventArgs
	{
		internal MouseButtonEventArgs(Point rootPosition)
			: base(rootPosition)
		{
		}

		public bool Handled
		{
			get { return IsHandled; }
			set { IsHandled = value; }
		}
	}
}
