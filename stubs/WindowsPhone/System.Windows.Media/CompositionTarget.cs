// Stand-in for the phone platform: System.Windows.Media.CompositionTarget; Rendering is raised once per dispatcher pump.
namespace System.Windows.Media
{
	public static class CompositionTarget
	{
		public static event EventHandler Rendering;

		internal static void RaiseRendering()
		{
			Rendering?.Invoke(null, EventArgs.Empty);
		}
	}
}
