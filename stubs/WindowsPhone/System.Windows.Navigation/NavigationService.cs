// Stand-in for the phone platform: System.Windows.Navigation.NavigationService, the page journal of a phone frame.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
	/// <summary>
	/// Navigates its frame between pages. A navigation runs from the dispatcher, as on the phone: Navigate and GoBack
	/// queue it and return. "/Page.xaml?x=y" (after the frame's UriMapper) names the embedded XAML "Page.xaml" of the
	/// application's assembly, whose x:Class is the page created.
	/// </summary>
	public sealed class NavigationService
	{
		private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

		private static readonly Dictionary<string, Type> s_pageTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

		private readonly PhoneApplicationFrame _frame;
		private readonly List<JournalEntry> _backStack = new List<JournalEntry>();
		private Uri _currentSource;
		private Uri _currentMappedUri;
		private object _currentContent;
		private bool _isNavigating;

		internal NavigationService(PhoneApplicationFrame frame)
		{
			_frame = frame;
		}

		public bool CanGoBack
		{
			get { return _backStack.Count > 0; }
		}

		/// <summary>
		/// The pages Back returns to, the most recent first.
		/// </summary>
		public IEnumerable<JournalEntry> BackStack
		{
			get { return Enumerable.Reverse(_backStack).ToList(); }
		}

		/// <summary>
		/// The URI of the page shown, as it was navigated to (before mapping).
		/// </summary>
		public Uri CurrentSource
		{
			get { return _currentSource; }
		}

		internal object CurrentContent
		{
			get { return _currentContent; }
		}

		internal Uri CurrentMappedUri
		{
			get { return _currentMappedUri; }
		}

		internal bool IsNavigating
		{
			get { return _isNavigating; }
		}

		/// <summary>
		/// Queues a navigation to a page of the app; throws while another navigation is still queued.
		/// </summary>
		public bool Navigate(Uri source)
		{
			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}
			RequireIdle();
			_isNavigating = true;
			Dispatcher.Current.BeginInvoke(() => Run(source, NavigationMode.New, null));
			return true;
		}

		/// <summary>
		/// Queues the return to the previous page instance; throws when there is none or a navigation is still queued.
		/// </summary>
		public void GoBack()
		{
			if (!CanGoBack)
			{
				throw new InvalidOperationException("There is no page to go back to.");
			}
			RequireIdle();
			_isNavigating = true;
			JournalEntry entry = _backStack[_backStack.Count - 1];
			Dispatcher.Current.BeginInvoke(() => Run(entry.Source, NavigationMode.Back, entry));
		}

		/// <summary>
		/// Takes the most recent page off the back stack.
		/// </summary>
		public JournalEntry RemoveBackEntry()
		{
			if (_backStack.Count == 0)
			{
				return null;
			}
			JournalEntry entry = _backStack[_backStack.Count - 1];
			_backStack.RemoveAt(_backStack.Count - 1);
			return entry;
		}

		private void RequireIdle()
		{
			if (_isNavigating)
			{
				throw new InvalidOperationException("Navigation is not allowed while another navigation is in progress.");
			}
		}

		private void Run(Uri source, NavigationMode mode, JournalEntry backEntry)
		{
			try
			{
				Uri mappedUri = backEntry != null ? backEntry.MappedUri : Map(source);
				PhoneApplicationPage oldPage = _currentContent as PhoneApplicationPage;
				NavigatingCancelEventArgs navigating = new NavigatingCancelEventArgs(mappedUri, mode, true);
				_frame.RaiseNavigating(navigating);
				if (!navigating.Cancel && oldPage != null)
				{
					oldPage.RaiseNavigatingFrom(navigating);
				}
				if (navigating.Cancel)
				{
					return;
				}
				if (mode == NavigationMode.Back && !_backStack.Contains(backEntry))
				{
					return;
				}
				object content;
				if (backEntry != null)
				{
					content = backEntry.Content;
				}
				else
				{
					try
					{
						content = CreatePage(mappedUri);
					}
					catch (Exception ex)
					{
						NavigationFailedEventArgs failed = new NavigationFailedEventArgs(source, ex);
						_frame.RaiseNavigationFailed(failed);
						if (!failed.Handled)
						{
							ExceptionDispatchInfo.Capture(ex).Throw();
						}
						return;
					}
				}
				PhoneApplicationPage newPage = content as PhoneApplicationPage;
				if (newPage != null)
				{
					newPage.NavigationService = this;
					if (backEntry == null || newPage.NavigationContext == null)
					{
						newPage.NavigationContext = NavigationContext.FromUri(mappedUri);
					}
				}
				if (backEntry != null)
				{
					_backStack.Remove(backEntry);
				}
				else if (_currentContent != null)
				{
					_backStack.Add(new JournalEntry(_currentSource, _currentMappedUri, _currentContent));
				}
				_currentSource = source;
				_currentMappedUri = mappedUri;
				_currentContent = content;

				NavigationEventArgs navigated = new NavigationEventArgs(content, mappedUri, mode);
				oldPage?.RaiseNavigatedFrom(navigated);
				_frame.RaiseNavigated(navigated);
				newPage?.RaiseNavigatedTo(navigated);
				_frame.Content = content;
			}
			finally
			{
				_isNavigating = false;
			}
		}

		/// <summary>
		/// Leaving the app for another ("app://external/"): the page is told it is navigated from, and stays.
		/// </summary>
		internal void LeaveForExternal()
		{
			if (_currentContent is PhoneApplicationPage page)
			{
				Uri external = new Uri("app://external/");
				page.RaiseNavigatingFrom(new NavigatingCancelEventArgs(external, NavigationMode.New, false));
				page.RaiseNavigatedFrom(new NavigationEventArgs(null, external, NavigationMode.New));
			}
		}

		/// <summary>
		/// Coming back to the app: the page shown is navigated to again, as a Back navigation.
		/// </summary>
		internal void ReturnFromExternal()
		{
			if (_currentContent is PhoneApplicationPage page)
			{
				page.RaiseNavigatedTo(new NavigationEventArgs(page, _currentMappedUri, NavigationMode.Back));
			}
		}

		private Uri Map(Uri source)
		{
			UriMapperBase mapper = _frame.UriMapper;
			Uri mapped = mapper == null ? null : mapper.MapUri(source);
			return mapped ?? source;
		}

		private static object CreatePage(Uri uri)
		{
			if (uri.IsAbsoluteUri)
			{
				throw new ArgumentException("Only relative page URIs can be navigated to, not '" + uri.OriginalString + "'.", nameof(uri));
			}
			string path = uri.OriginalString;
			int end = path.IndexOfAny(new[] { '?', '#' });
			if (end >= 0)
			{
				path = path.Substring(0, end);
			}
			Type type = FindPageType(path);
			try
			{
				return Activator.CreateInstance(type);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				throw;
			}
		}

		private static Type FindPageType(string path)
		{
			Assembly appAssembly = Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
			string key = appAssembly?.FullName + "|" + path;
			lock (s_pageTypes)
			{
				if (s_pageTypes.TryGetValue(key, out Type cached))
				{
					return cached;
				}
			}
			string className;
			using (Stream stream = ComponentResources.Open(new Uri(path, UriKind.Relative), appAssembly))
			{
				if (stream == null)
				{
					throw new InvalidOperationException("No XAML page '" + path + "' is embedded in " + appAssembly?.GetName().Name + ".");
				}
				XElement root = XDocument.Load(stream).Root;
				className = (string)root.Attribute(XName.Get("Class", XamlNamespace));
			}
			if (string.IsNullOrEmpty(className))
			{
				throw new InvalidOperationException("The XAML page '" + path + "' has no x:Class.");
			}
			Type type = appAssembly?.GetType(className, false);
			if (type == null)
			{
				type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null);
			}
			if (type == null)
			{
				throw new InvalidOperationException("The class '" + className + "' of the XAML page '" + path + "' was not found.");
			}
			lock (s_pageTypes)
			{
				s_pageTypes[key] = type;
			}
			return type;
		}
	}
}
