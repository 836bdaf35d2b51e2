// Stand-in for the phone platform: System.Windows.Navigation.LoadCompletedEventHandler (WebBrowser.LoadCompleted).
namespace System.Windows.Navigation
{
	public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);
}
