// Stand-in for the phone platform: System.Windows.Application (current instance, root visual, resources, XAML loading).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
	public class Application
	{
		private UIElement _rootVisual;
		private ResourceDictionary _resources = new ResourceDictionary { IncludesTheme = true };
		private readonly List<object> _lifetimeObjects = new List<object>();

		/// <summary>
		/// The new instance becomes <see cref="Current"/> and its thread the UI thread.
		/// </summary>
		public Application()
		{
			Current = this;
			Dispatcher.Current.ClaimCurrentThread();
		}

		public static Application Current { get; private set; }

		/// <summary>
		/// Raised for an exception escaping a call run by the dispatcher pump; unless a handler sets Handled the exception
		/// goes on out of Dispatcher.Pump.
		/// </summary>
		public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

		/// <summary>
		/// The element shown: setting it makes its tree live (Loaded, and SizeChanged for elements getting their size).
		/// </summary>
		public UIElement RootVisual
		{
			get { return _rootVisual; }
			set
			{
				if (_rootVisual == value)
				{
					return;
				}
				UIElement old = _rootVisual;
				_rootVisual = value;
				old?.LeaveLiveTree();
				if (value != null)
				{
					(value as FrameworkElement)?.UpdateActualSize();
					value.EnterLiveTree();
				}
			}
		}

		/// <summary>
		/// Objects living as long as the app, such as App.xaml's PhoneApplicationService (which becomes Current when
		/// created); only kept here.
		/// </summary>
		public IList ApplicationLifetimeObjects
		{
			get { return _lifetimeObjects; }
		}

		public ResourceDictionary Resources
		{
			get { return _resources; }
			set
			{
				_resources = value ?? new ResourceDictionary();
				_resources.IncludesTheme = true;
			}
		}

		/// <summary>
		/// Fills <paramref name="component"/> from the XAML embedded under the pack URI ("/Assembly;component/path.xaml").
		/// </summary>
		public static void LoadComponent(object component, Uri resourceLocator)
		{
			XamlLoader.LoadComponent(component, resourceLocator);
		}

		/// <summary>
		/// Opens a resource: "/Assembly;component/path" (embedded resource of that assembly), or a relative path (embedded
		/// in the application's assembly, else a file beside the program). A missing picture (.png, .jpg) is a blank
		/// placeholder picture, since the app's art is not in the sources; anything else missing gives null.
		/// </summary>
		public static StreamResourceInfo GetResourceStream(Uri uriResource)
		{
			if (uriResource == null)
			{
				throw new ArgumentNullException(nameof(uriResource));
			}
			Stream stream = ComponentResources.Open(uriResource, Current?.GetType().Assembly)
				?? PlaceholderArt.Open(uriResource.IsAbsoluteUri ? uriResource.AbsolutePath : uriResource.OriginalString);
			return stream == null ? null : new StreamResourceInfo(stream, null);
		}

		internal bool RaiseUnhandledException(Exception ex)
		{
			EventHandler<ApplicationUnhandledExceptionEventArgs> handler = UnhandledException;
			if (handler == null)
			{
				return false;
			}
			ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(ex, false);
			handler(this, e);
			return e.Handled;
		}
	}
}
