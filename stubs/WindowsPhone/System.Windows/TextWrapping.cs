// Stand-in for the phone platform: System.Windows.TextWrapping.
namespace System.Windows
{
	public enum TextWrapping
	{
		NoWrap,
		Wrap,
	}
}
