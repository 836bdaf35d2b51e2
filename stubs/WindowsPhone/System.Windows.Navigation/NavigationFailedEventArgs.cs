// Stand-in for the phone platform: System.Windows.Navigation.NavigationFailedEventArgs and its handler delegate.
namespace System.Windows.Navigation
{
	public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

	public sealed class NavigationFailedEventArgs : EventArgs
	{
		internal NavigationFailedEventArgs(Uri uri, Exception exception)
		{
			Uri = uri;
			Exception = exception;
		}

		public Uri Uri { get; }

		public Exception Exception { get; }

		/// <summary>
		/// Set by a handler that dealt with the failure; otherwise the exception goes on to Application.UnhandledException.
		/// </summary>
		public bool Handled { get; set; }
	}
}
