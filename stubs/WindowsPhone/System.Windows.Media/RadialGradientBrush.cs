// Stand-in for the phone platform: System.Windows.Media.RadialGradientBrush (kept, never painted).
namespace System.Windows.Media
{
	public sealed class RadialGradientBrush : GradientBrush
	{
	}
}
