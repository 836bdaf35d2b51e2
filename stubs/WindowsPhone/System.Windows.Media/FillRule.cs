// Stand-in for the phone platform: System.Windows.Media.FillRule.
namespace System.Windows.Media
{
	public enum FillRule
	{
		EvenOdd,
		Nonzero,
	}
}
