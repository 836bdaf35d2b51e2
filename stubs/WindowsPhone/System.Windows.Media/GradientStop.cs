// Stand-in for the phone platform: System.Windows.Media.GradientStop (kept, never painted).
namespace System.Windows.Media
{
	public sealed class GradientStop : DependencyObject
	{
		public Color Color { get; set; }

		public double Offset { get; set; }
	}
}
