// Stand-in for the phone platform: Microsoft.Xna.Framework.Input.Touch.GestureSample, one gesture read from TouchPanel.
using System;

namespace Microsoft.Xna.Framework.Input.Touch
{
	/// <summary>
	/// Positions are in screen coordinates (the frame's root); Position2/Delta2 are the second finger of a pinch.
	/// </summary>
	public struct GestureSample
	{
		public GestureSample(GestureType gestureType, TimeSpan timestamp, Vector2 position, Vector2 position2, Vector2 delta, Vector2 delta2)
		{
			GestureType = gestureType;
			Timestamp = timestamp;
			Position = position;
			Position2 = position2;
			Delta = delta;
			Delta2 = delta2;
		}

		public GestureType GestureType { get; }

		public TimeSpan Timestamp { get; }

		public Vector2 Position { get; }

		public Vector2 Position2 { get; }

		public Vector2 Delta { get; }

		public Vector2 Delta2 { get; }
	}
}
