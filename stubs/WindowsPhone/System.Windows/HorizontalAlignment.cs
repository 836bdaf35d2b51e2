// Stand-in for the phone platform: System.Windows.HorizontalAlignment.
namespace System.Windows
{
	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right,
		Stretch,
	}
}
