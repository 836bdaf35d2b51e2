// Stand-in for the phone platform: two-finger gestures into TouchPanel, driven by the host program and the tests.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Microsoft.Xna.Framework.Input.Touch
{
	/// <summary>
	/// Feeds pinch gestures as the phone's touch screen would: each frame of a pinch queues a Pinch sample in TouchPanel
	/// (when enabled there) and raises Touch.FrameReported, where the app reads the gestures; the end queues PinchComplete.
	/// Positions are in screen coordinates unless an element is given. No mouse events are raised.
	/// </summary>
	public static class GestureInput
	{
		private static bool s_inPinch;
		private static Vector2 s_last1;
		private static Vector2 s_last2;

		/// <summary>
		/// One frame of a pinch with the fingers at these screen positions; the deltas are the moves since the pinch's
		/// previous frame (zero on its first).
		/// </summary>
		public static void Pinch(Point finger1, Point finger2)
		{
			Vector2 position1 = ToVector(finger1);
			Vector2 position2 = ToVector(finger2);
			Vector2 delta1 = s_inPinch ? position1 - s_last1 : Vector2.Zero;
			Vector2 delta2 = s_inPinch ? position2 - s_last2 : Vector2.Zero;
			s_inPinch = true;
			s_last1 = position1;
			s_last2 = position2;
			TouchPanel.Add(new GestureSample(GestureType.Pinch, Now(), position1, position2, delta1, delta2));
			System.Windows.Input.Touch.RaiseFrameReported(TouchAction.Move, finger1);
		}

		/// <summary>
		/// One frame of a pinch with the fingers at these positions in <paramref name="element"/>.
		/// </summary>
		public static void Pinch(UIElement element, Point finger1InElement, Point finger2InElement)
		{
			if (element == null)
			{
				throw new ArgumentNullException(nameof(element));
			}
			System.Windows.Media.Matrix toRoot = element.GetRootMatrix();
			Pinch(toRoot.Transform(finger1InElement), toRoot.Transform(finger2InElement));
		}

		/// <summary>
		/// A whole pinch: <paramref name="steps"/> frames moving both fingers evenly from the start to the end positions
		/// (screen coordinates), after a first frame at the start, then the end of the pinch.
		/// </summary>
		public static void Pinch(Point from1, Point from2, Point to1, Point to2, int steps)
		{
			if (steps < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(steps));
			}
			for (int i = 0; i <= steps; i++)
			{
				double t = (double)i / steps;
				Pinch(new Point(from1.X + (to1.X - from1.X) * t, from1.Y + (to1.Y - from1.Y) * t), new Point(from2.X + (to2.X - from2.X) * t, from2.Y + (to2.Y - from2.Y) * t));
			}
			PinchComplete();
		}

		/// <summary>
		/// A finger lifts and the pinch ends: PinchComplete is queued and Touch.FrameReported (Up) raised.
		/// </summary>
		public static void PinchComplete()
		{
			Point last = new Point(s_last1.X, s_last1.Y);
			s_inPinch = false;
			TouchPanel.Add(new GestureSample(GestureType.PinchComplete, Now(), Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero));
			System.Windows.Input.Touch.RaiseFrameReported(TouchAction.Up, last);
		}

		private static Vector2 ToVector(Point point)
		{
			return new Vector2((float)point.X, (float)point.Y);
		}

		private static TimeSpan Now()
		{
			return Dispatcher.Current.Now;
		}
	}
}
