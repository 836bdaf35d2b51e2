// Stand-in for the phone platform: System.Windows.Input.TouchPoint and TouchAction.
namespace System.Windows.Input
{
	public enum TouchAction
	{
		Down = 1,
		Move = 2,
		Up = 3,
	}

	public sealed class TouchPoint
	{
		internal TouchPoint(TouchAction action, Point position)
		{
			Action = action;
			Position = position;
		}

		public TouchAction Action { get; }

		public Point Position { get; }
	}
}
