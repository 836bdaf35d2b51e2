// Stand-in for the phone platform: Microsoft.Phone.Controls.PhoneApplicationFrame, the app's root frame, its journal and the Back key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
	/// <summary>
	/// Shows one page at a time as its Content. A navigation (queued on the dispatcher) asks the old page
	/// (OnNavigatingFrom, may cancel), creates the new page, calls the old page's OnNavigatedFrom, raises Navigated, calls
	/// the new page's OnNavigatedTo and then makes it the Content, so it is Loaded once the frame is shown. The Back key
	/// (PhoneInput.Back) goes to the page shown (BackKeyPress, OnBackKeyPress); unless cancelled the frame goes back, or
	/// when there is no page to go back to the app closes (PhoneLifetime.Close).
	/// </summary>
	public class PhoneApplicationFrame : ContentControl
	{
		private static PhoneApplicationFrame s_latest;

		private readonly NavigationService _navigationService;

		static PhoneApplicationFrame()
		{
			PhoneInput.BackKeyPress += OnBackKeyPress;
		}

		public PhoneApplicationFrame()
		{
			_navigationService = new NavigationService(this);
			s_latest = this;
		}

		public event NavigatingCancelEventHandler Navigating;

		public event NavigatedEventHandler Navigated;

		public event NavigationFailedEventHandler NavigationFailed;

		/// <summary>
		/// Rewrites each URI navigated to before its page is looked up.
		/// </summary>
		public UriMapperBase UriMapper { get; set; }

		public bool CanGoBack
		{
			get { return _navigationService.CanGoBack; }
		}

		public IEnumerable<JournalEntry> BackStack
		{
			get { return _navigationService.BackStack; }
		}

		public Uri CurrentSource
		{
			get { return _navigationService.CurrentSource; }
		}

		/// <summary>
		/// The frame shown (the application's root visual), else the frame created last.
		/// </summary>
		internal static PhoneApplicationFrame Shown
		{
			get { return Application.Current?.RootVisual as PhoneApplicationFrame ?? s_latest; }
		}

		internal NavigationService NavigationService
		{
			get { return _navigationService; }
		}

		public bool Navigate(Uri source)
		{
			return _navigationService.Navigate(source);
		}

		public void GoBack()
		{
			_navigationService.GoBack();
		}

		public JournalEntry RemoveBackEntry()
		{
			return _navigationService.RemoveBackEntry();
		}

		internal void RaiseNavigating(NavigatingCancelEventArgs e)
		{
			Navigating?.Invoke(this, e);
		}

		internal void RaiseNavigated(NavigationEventArgs e)
		{
			Navigated?.Invoke(this, e);
		}

		internal void RaiseNavigationFailed(NavigationFailedEventArgs e)
		{
			NavigationFailed?.Invoke(this, e);
		}

		private static void OnBackKeyPress(object sender, CancelEventArgs e)
		{
			PhoneApplicationFrame frame = Shown;
			if (e.Cancel || frame == null || PhoneLifetime.IsClosed)
			{
				return;
			}
			frame.HandleBackKey(e);
		}

		private void HandleBackKey(CancelEventArgs e)
		{
			if (_navigationService.IsNavigating)
			{
				e.Cancel = true;
				return;
			}
			if (Content is PhoneApplicationPage page)
			{
				page.RaiseBackKeyPress(e);
				if (e.Cancel)
				{
					return;
				}
			}
			if (_navigationService.IsNavigating)
			{
				e.Cancel = true;
				return;
			}
			if (_navigationService.CanGoBack)
			{
				_navigationService.GoBack();
				e.Cancel = true;
				return;
			}
			PhoneLifetime.Close();
		}
	}
}
