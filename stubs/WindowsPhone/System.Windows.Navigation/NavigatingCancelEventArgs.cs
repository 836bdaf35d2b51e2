// Stand-in for the phone platform: System.Windows.Navigation.NavigatingCancelEventArgs and its handler delegate.
using System.ComponentModel;

namespace System.Windows.Navigation
{
	public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);

	public sealed class NavigatingCancelEventArgs : CancelEventArgs
	{
		internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode, bool isCancelable)
		{
			Uri = uri;
			NavigationMode = mode;
			IsCancelable = isCancelable;
		}

		/// <summary>
		/// Where the navigation goes: a page's URI as mapped, or "app://external/" when the app is left.
		/// </summary>
		public Uri Uri { get; }

		public NavigationMode NavigationMode { get; }

		/// <summary>
		/// False when Cancel is ignored (leaving the app).
		/// </summary>
		public bool IsCancelable { get; }
	}
}
