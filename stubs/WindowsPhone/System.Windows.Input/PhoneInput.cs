// Stand-in for the phone platform: the touch screen and keys, driven by the host program and the tests.
using System.ComponentModel;
using System.Windows.Controls;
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
		private static Point s_lastPosition;

		/// <summary>
		/// Raised by <see cref="Back"/>; a handler sets Cancel when the app handles the key.
		/// </summary>
		public static event EventHandler<CancelEventArgs> BackKeyPress;

		/// <summary>
		/// The finger's last position in root coordinates.
		/// </summary>
		internal static Point RootPosition { get; private set; }

		/// <summary>
		/// Puts the finger down: Touch.FrameReported (Down), then MouseLeftButtonDown on the element, bubbling, then
		/// ManipulationStarted on the element, bubbling.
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
			s_lastPosition = positionInElement;
			UIElement.RaiseRoutedEvent(element, UIElement.MouseLeftButtonDownEvent, new MouseButtonEventArgs(RootPosition));
			UIElement.RaiseRoutedEvent(element, UIElement.ManipulationStartedEvent, new ManipulationStartedEventArgs());
		}

		/// <summary>
		/// Moves the finger: Touch.FrameReported (Move), then MouseMove on the element holding the mouse capture, or else
		/// on the pressed element, bubbling; then, when the finger moved, ManipulationDelta on the pressed element, bubbling
		/// (translations in the pressed element's coordinates as it was when pressed).
		/// </summary>
		public static void Move(Point positionInElement)
		{
			RequirePressed();
			UIElement pressed = s_pressed;
			RootPosition = s_pressedMatrix.Transform(positionInElement);
			Touch.RaiseFrameReported(TouchAction.Move, RootPosition);
			UIElement.RaiseRoutedEvent(UIElement.MouseCaptor ?? pressed, UIElement.MouseMoveEvent, new MouseEventArgs(RootPosition));
			Point last = s_lastPosition;
			s_lastPosition = positionInElement;
			if (positionInElement != last)
			{
				ManipulationDelta delta = new ManipulationDelta(new Point(positionInElement.X - last.X, positionInElement.Y - last.Y));
				UIElement.RaiseRoutedEvent(pressed, UIElement.ManipulationDeltaEvent, new ManipulationDeltaEventArgs(delta));
			}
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
		/// The keyboard: puts the text into the TextBox that has the focus, in place of its selection. Returns false when no
		/// TextBox has the focus.
		/// </summary>
		public static bool Type(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException(nameof(text));
			}
			if (!(UIElement.FocusedElement is TextBox textBox))
			{
				return false;
			}
			textBox.TypeText(text);
			return true;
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
