// Stand-in for the phone platform: System.Windows.Controls.Primitives.ButtonBase, clicked by a press and release on it.
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
	/// <summary>
	/// A press on the button (or inside it) is marked handled and captures the mouse; the release that follows clicks it
	/// (OnClick, then Click). A disabled button ignores the press. PhoneInput.Tap is a press and a release, so a tap
	/// clicks too.
	/// </summary>
	public abstract class ButtonBase : ContentControl
	{
		private bool _isPressed;

		public event RoutedEventHandler Click;

		protected virtual void OnClick()
		{
			Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (!IsEnabled)
			{
				return;
			}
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
			if (IsEnabled)
			{
				OnClick();
			}
		}

		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			_isPressed = false;
		}
	}
}
