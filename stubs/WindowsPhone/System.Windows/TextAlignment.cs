// Stand-in for the phone platform: System.Windows.TextAlignment.
namespace System.Windows
{
	public enum TextAlignment
	{
		Left,
		Center,
		Right,
		Justify,
	}
}
