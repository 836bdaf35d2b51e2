// Stand-in for the phone platform: the touch screen and keys, driven by the host program and the tests.
using System.ComponentModel;
using System.Windows.Media;

namespace System.Windows.Input
{
	/// <summary>
	/// One finger on the screen. There is no hit testing: the element given is the one touched. Positions are in the
	/// coordinates of that element as it was when pressed, so a drag that moves the element does not move the finger.
	/// </summary>
	public static class PhoneInput
	{
		private static UIElement s_pressed;
		private static Matrix s_pressedMatrix;

		/// <summary>
		/// Raised by <see cref="Back"/>; a handler sets Cancel when the app handles the key.
		/// </summary>
		public static event EventHandler<CancelEventArgs> BackKeyPress;

		/// <summary>
		/// The finger's last position in root coordinates.
		/// </summary>
		internal static Point RootPosition { get; private set; }

		/// <summary>
		/// Puts the finger down: Touch.FrameReported (Down), then MouseLeftButtonDown on the element, bubbling.
		/// </summary>
		public static void Press(UIElement element, Point positionInElement)
		{
			if (element == null)
			{
				throw new ArgumentNullException(nameof(element));
			}
			UIElement.MouseCaptor?.ReleaseMouseCapture();
			s_pressed = element;
			s_pressedMatrix = element.GetRootMatrix();
			RootPosition = s_pressedMatrix.Transform(positionInElement);
			Touch.RaiseFrameReported(TouchAction.Down, RootPosition);
			UIElement.RaiseRoutedEvent(element, UIElement.MouseLeftButtonDownEvent, new MouseButtonEventArgs(RootPosition));
		}

		/// <summary>
		/// Moves the finger: Touch.FrameReported (Move), then MouseMove on the element holding the mouse capture, or else
		/// on the pressed element, bubbling.
		/// </summary>
		public static void Move(Point positionInElement)
		{
			RequirePressed();
			RootPosition = s_pressedMatrix.Transform(positionInElement);
			Touch.RaiseFrameReported(TouchAction.Move, RootPosition);
			UIElement.RaiseRoutedEvent(UIElement.MouseCaptor ?? s_pressed, UIElement.MouseMoveEvent, new MouseEventArgs(RootPosition));
		}

		/// <summary>
		/// Lifts the finger: Touch.FrameReported (Up), then MouseLeftButtonUp on the capturing or pressed element, bubbling;
		/// the mouse capture ends.
		/// </summary>
		public static void Release(Point positionInElement)
		{
			RequirePressed();
			RootPosition = s_pressedMatrix.Transform(positionInElement);
			UIElement target = UIElement.MouseCaptor ?? s_pressed;
			s_pressed = null;
			Touch.RaiseFrameReported(TouchAction.Up, RootPosition);
			UIElement.RaiseRoutedEvent(target, UIElement.MouseLeftButtonUpEvent, new MouseButtonEventArgs(RootPosition));
			UIElement.MouseCaptor?.ReleaseMouseCapture();
		}

		/// <summary>
		/// Press and release at one point, then the Tap gesture on the element, bubbling.
		/// </summary>
		public static void Tap(UIElement element, Point positionInElement)
		{
			Press(element, positionInElement);
			Point rootPosition = RootPosition;
			Release(positionInElement);
			UIElement.RaiseRoutedEvent(element, UIElement.TapEvent, new GestureEventArgs(rootPosition));
		}

		/// <summary>
		/// The Back key. Returns true when the app handled it (a BackKeyPress handler set Cancel).
		/// </summary>
		public static bool Back()
		{
			CancelEventArgs e = new CancelEventArgs();
			BackKeyPress?.Invoke(null, e);
			return e.Cancel;
		}

		private static void RequirePressed()
		{
			if (s_pressed == null)
			{
				throw new InvalidOperationException("The finger is not down: call PhoneInput.Press first.");
			}
		}
	}
}
