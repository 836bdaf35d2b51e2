// Stand-in for the phone platform: System.Windows.Controls.Button, clicked by a press and release on it.
using System.Windows.Input;

namespace System.Windows.Controls
{
	public class Button : ContentControl
	{
		private bool _isPressed;

		public event RoutedEventHandler Click;

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			e.Handled = true;
			_isPressed = true;
			CaptureMouse();
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (!_isPressed)
			{
				return;
			}
			e.Handled = true;
			_isPressed = false;
			ReleaseMouseCapture();
			Click?.Invoke(this, new RoutedEventArgs());
		}
	}
}
