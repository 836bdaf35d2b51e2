// Stand-in for the phone platform: Microsoft.Xna.Framework.Input.Touch.TouchPanel, the queue of gestures fed by GestureInput.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input.Touch
{
	/// <summary>
	/// Holds the gestures not read yet; only the types in EnabledGestures are queued.
	/// </summary>
	public static class TouchPanel
	{
		private static readonly Queue<GestureSample> s_gestures = new Queue<GestureSample>();
		private static GestureType s_enabledGestures;

		/// <summary>
		/// The gestures reported; setting it drops the queued gestures no longer enabled.
		/// </summary>
		public static GestureType EnabledGestures
		{
			get { return s_enabledGestures; }
			set
			{
				lock (s_gestures)
				{
					s_enabledGestures = value;
					GestureSample[] queued = s_gestures.ToArray();
					s_gestures.Clear();
					foreach (GestureSample sample in queued)
					{
						if ((sample.GestureType & value) != 0)
						{
							s_gestures.Enqueue(sample);
						}
					}
				}
			}
		}

		public static bool IsGestureAvailable
		{
			get
			{
				lock (s_gestures)
				{
					return s_gestures.Count > 0;
				}
			}
		}

		/// <summary>
		/// The oldest gesture not read yet; throws when there is none.
		/// </summary>
		public static GestureSample ReadGesture()
		{
			lock (s_gestures)
			{
				if (s_gestures.Count == 0)
				{
					throw new InvalidOperationException("No gesture is available: check IsGestureAvailable first.");
				}
				return s_gestures.Dequeue();
			}
		}

		/// <summary>
		/// Queues the gesture if its type is enabled; true when it was queued.
		/// </summary>
		internal static bool Add(GestureSample sample)
		{
			lock (s_gestures)
			{
				if ((sample.GestureType & s_enabledGestures) == 0)
				{
					return false;
				}
				s_gestures.Enqueue(sample);
				return true;
			}
		}
	}
}
