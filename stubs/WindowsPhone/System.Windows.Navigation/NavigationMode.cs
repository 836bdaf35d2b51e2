// Stand-in for the phone platform: System.Windows.Navigation.NavigationMode, how a page was reached or left.
namespace System.Windows.Navigation
{
	public enum NavigationMode
	{
		New,
		Back,
		Forward,
		Refresh,
		Reset,
	}
}
