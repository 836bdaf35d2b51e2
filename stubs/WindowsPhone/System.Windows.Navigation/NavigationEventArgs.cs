// Stand-in for the phone platform: System.Windows.Navigation.NavigationEventArgs and NavigatedEventHandler.
namespace System.Windows.Navigation
{
	public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

	public sealed class NavigationEventArgs : EventArgs
	{
		public NavigationEventArgs(object content, Uri uri)
			: this(content, uri, NavigationMode.New)
		{
		}

		internal NavigationEventArgs(object content, Uri uri, NavigationMode mode)
		{
			Content = content;
			Uri = uri;
			NavigationMode = mode;
		}

		/// <summary>
		/// The page reached (null for a web page or a place outside the app).
		/// </summary>
		public object Content { get; }

		/// <summary>
		/// The address reached: a page's URI as mapped, "app://external/" for leaving the app, a web page's final address.
		/// </summary>
		public Uri Uri { get; }

		public NavigationMode NavigationMode { get; }
	}
}
