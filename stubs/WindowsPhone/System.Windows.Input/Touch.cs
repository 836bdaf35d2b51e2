// Stand-in for the phone platform: System.Windows.Input.Touch; PhoneInput reports each press, move and release here.
namespace System.Windows.Input
{
	public static class Touch
	{
		public static event TouchFrameEventHandler FrameReported;

		internal static void RaiseFrameReported(TouchAction action, Point rootPosition)
		{
			FrameReported?.Invoke(null, new TouchFrameEventArgs(action, rootPosition));
		}
	}
}
