// Stand-in for the phone platform: System.Windows.Input.ManipulationDelta, a movement of one finger.
namespace System.Windows.Input
{
	public sealed class ManipulationDelta
	{
		internal ManipulationDelta(Point translation)
		{
			Translation = translation;
		}

		public Point Translation { get; }
	}
}
