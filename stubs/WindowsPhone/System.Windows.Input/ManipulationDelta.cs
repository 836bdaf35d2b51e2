// Stand-in for the phone platform: System.Windows.Input.ManipulationDelta, a movement of one finger (no pinch: the scale stays 1).
namespace System.Windows.Input
{
	public sealed class ManipulationDelta
	{
		internal ManipulationDelta(Point translation)
		{
			Translation = translation;
			Scale = new Point(1, 1);
		}

		public Point Translation { get; }

		public Point Scale { get; }
	}
}
