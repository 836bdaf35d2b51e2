// Stand-in for the phone platform: the phone's part in an app's life, driven by the host program and the tests.
using System;
using Microsoft.Phone.Controls;

namespace Microsoft.Phone.Shell
{
	/// <summary>
	/// What the phone does to a running app: start it, switch away from it and back, close it. The Back key on the
	/// first page closes the app through <see cref="Close"/> too.
	/// </summary>
	public static class PhoneLifetime
	{
		/// <summary>
		/// The page a start navigates to when none is given (the app's default task).
		/// </summary>
		public const string DefaultStartPage = "/MainPage.xaml";

		/// <summary>
		/// True once the app has closed (Back on its first page, or <see cref="Close"/>); the host stops then. A new
		/// PhoneApplicationService (a new app) and <see cref="Launch"/> clear it.
		/// </summary>
		public static bool IsClosed { get; private set; }

		/// <summary>
		/// The app's frame: the one shown, else the one created last.
		/// </summary>
		public static PhoneApplicationFrame RootFrame
		{
			get { return PhoneApplicationFrame.Shown; }
		}

		/// <summary>
		/// Raises Launching, then queues the navigation of the root frame to <paramref name="startPage"/> (null: the
		/// default "/MainPage.xaml"); the page is shown by the next dispatcher pump.
		/// </summary>
		public static void Launch(Uri startPage = null)
		{
			PhoneApplicationFrame frame = RequireFrame();
			IsClosed = false;
			PhoneApplicationService.Current?.RaiseLaunching();
			frame.Navigate(startPage ?? new Uri(DefaultStartPage, UriKind.Relative));
		}

		/// <summary>
		/// Switching to another app: the page shown gets OnNavigatingFrom and OnNavigatedFrom with "app://external/",
		/// then Deactivated is raised. The page stays.
		/// </summary>
		public static void Deactivate()
		{
			RequireFrame().NavigationService.LeaveForExternal();
			PhoneApplicationService.Current?.RaiseDeactivated();
		}

		/// <summary>
		/// Coming back to the app: Activated is raised, then the page shown gets OnNavigatedTo (NavigationMode.Back).
		/// </summary>
		public static void Activate(bool isApplicationInstancePreserved)
		{
			PhoneApplicationFrame frame = RequireFrame();
			PhoneApplicationService.Current?.RaiseActivated(isApplicationInstancePreserved);
			frame.NavigationService.ReturnFromExternal();
		}

		/// <summary>
		/// Closes the app: raises Closing once and sets <see cref="IsClosed"/>.
		/// </summary>
		public static void Close()
		{
			if (IsClosed)
			{
				return;
			}
			IsClosed = true;
			Console.WriteLine("[phone] The app closes.");
			PhoneApplicationService.Current?.RaiseClosing();
		}

		internal static void OnServiceCreated()
		{
			IsClosed = false;
		}

		private static PhoneApplicationFrame RequireFrame()
		{
			PhoneApplicationFrame frame = PhoneApplicationFrame.Shown;
			if (frame == null)
			{
				throw new InvalidOperationException("The app has created no PhoneApplicationFrame.");
			}
			return frame;
		}
	}
}
