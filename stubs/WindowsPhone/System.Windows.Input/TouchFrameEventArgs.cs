// Stand-in for the phone platform: System.Windows.Input.TouchFrameEventArgs and TouchFrameEventHandler (one finger).
namespace System.Windows.Input
{
	public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);

	public sealed class TouchFrameEventArgs : EventArgs
	{
		private readonly TouchAction _action;
		private readonly Point _rootPosition;

		internal TouchFrameEventArgs(TouchAction action, Point rootPosition)
		{
			_action = action;
			_rootPosition = rootPosition;
		}

		public TouchPoint GetPrimaryTouchPoint(UIElement relativeTo)
		{
			return new TouchPoint(_action, UIElement.FromRoot(_rootPosition, relativeTo));
		}

		/// <summary>
		/// Only the primary point; the platform returns one per touching finger.
		/// </summary>
		public TouchPointCollection GetTouchPoints(UIElement relativeTo)
		{
			return new TouchPointCollection { GetPrimaryTouchPoint(relativeTo) };
		}
	}
}
