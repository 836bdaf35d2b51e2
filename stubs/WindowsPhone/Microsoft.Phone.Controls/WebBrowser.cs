// Stand-in for the phone platform: Microsoft.Phone.Controls.WebBrowser, fetching pages over HTTP without showing them.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Microsoft.Phone.Controls
{
	/// <summary>
	/// Navigate fetches the page in the background, following redirects (a Location without a fragment keeps the one
	/// before, as browsers do), and raises LoadCompleted from the dispatcher with the final address. Nothing is shown and
	/// no script runs. A page that cannot be fetched is reported on the console and raises nothing.
	/// </summary>
	public class WebBrowser : Control
	{
		private const int MaxRedirects = 20;

		public static readonly DependencyProperty IsScriptEnabledProperty = DependencyProperty.Register("IsScriptEnabled", typeof(bool), typeof(WebBrowser), new PropertyMetadata(false));

		private readonly CookieContainer _cookies = new CookieContainer();
		private HttpClient _client;
		private int _navigation;

		public event LoadCompletedEventHandler LoadCompleted;

		public bool IsScriptEnabled
		{
			get { return (bool)GetValue(IsScriptEnabledProperty); }
			set { SetValue(IsScriptEnabledProperty, value); }
		}

		/// <summary>
		/// Starts loading an http or https address; a later call supersedes one still loading.
		/// </summary>
		public void Navigate(Uri uri)
		{
			if (uri == null)
			{
				throw new ArgumentNullException(nameof(uri));
			}
			if (!uri.IsAbsoluteUri || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			{
				throw new ArgumentException("The web browser only loads absolute http or https addresses, not '" + uri.OriginalString + "'.", nameof(uri));
			}
			if (_client == null)
			{
				_client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = _cookies, UseCookies = true });
				_client.Timeout = TimeSpan.FromSeconds(30);
			}
			int navigation = ++_navigation;
			HttpClient client = _client;
			Dispatcher dispatcher = Dispatcher;
			Task.Run(async () =>
			{
				Uri finalUri;
				try
				{
					finalUri = await Fetch(client, uri).ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					Console.WriteLine("[phone] WebBrowser could not load " + uri.OriginalString + ": " + ex.Message);
					return;
				}
				dispatcher.BeginInvoke(() =>
				{
					if (navigation == _navigation)
					{
						LoadCompleted?.Invoke(this, new NavigationEventArgs(null, finalUri));
					}
				});
			});
		}

		private static async Task<Uri> Fetch(HttpClient client, Uri uri)
		{
			Uri current = uri;
			for (int redirects = 0; ; redirects++)
			{
				using (HttpResponseMessage response = await client.GetAsync(current, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
				{
					int status = (int)response.StatusCode;
					Uri location = response.Headers.Location;
					if (status < 300 || status >= 400 || location == null)
					{
						return current;
					}
					if (redirects >= MaxRedirects)
					{
						throw new HttpRequestException("Too many redirects.");
					}
					Uri next = location.IsAbsoluteUri ? location : new Uri(current, location);
					if (string.IsNullOrEmpty(next.Fragment) && !string.IsNullOrEmpty(current.Fragment))
					{
						next = new UriBuilder(next) { Fragment = current.Fragment.Substring(1) }.Uri;
					}
					if (next.Scheme != Uri.UriSchemeHttp && next.Scheme != Uri.UriSchemeHttps)
					{
						return next;
					}
					current = next;
				}
			}
		}
	}
}
