// Stand-in for the phone platform: System.Windows.Visibility.
namespace System.Windows
{
	public enum Visibility
	{
		Visible,
		Collapsed,
	}
}
