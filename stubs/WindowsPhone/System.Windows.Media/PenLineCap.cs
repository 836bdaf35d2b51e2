// Stand-in for the phone platform: System.Windows.Media.PenLineCap.
namespace System.Windows.Media
{
	public enum PenLineCap
	{
		Flat,
		Square,
		Round,
		Triangle,
	}
}
