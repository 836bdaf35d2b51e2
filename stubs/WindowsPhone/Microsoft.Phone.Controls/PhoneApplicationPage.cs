// Stand-in for the phone platform: Microsoft.Phone.Controls.PhoneApplicationPage, a page the frame navigates to.
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
	public class PhoneApplicationPage : UserControl
	{
		/// <summary>
		/// Raised by the Back key while the page is shown, before OnBackKeyPress; a handler sets Cancel to keep the page.
		/// </summary>
		public event EventHandler<CancelEventArgs> BackKeyPress;

		/// <summary>
		/// The frame's navigation service, from the first navigation to the page on.
		/// </summary>
		public NavigationService NavigationService { get; internal set; }

		public NavigationContext NavigationContext { get; internal set; }

		/// <summary>
		/// The phone is held upright: only the value set is kept.
		/// </summary>
		public PageOrientation Orientation { get; set; } = PageOrientation.PortraitUp;

		public SupportedPageOrientation SupportedOrientations { get; set; } = SupportedPageOrientation.Portrait;

		/// <summary>
		/// The page's application bar (not drawn); null when it has none.
		/// </summary>
		public IApplicationBar ApplicationBar { get; set; }

		protected virtual void OnNavigatedTo(NavigationEventArgs e)
		{
		}

		protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
		{
		}

		protected virtual void OnNavigatedFrom(NavigationEventArgs e)
		{
		}

		protected virtual void OnBackKeyPress(CancelEventArgs e)
		{
		}

		internal void RaiseNavigatedTo(NavigationEventArgs e)
		{
			OnNavigatedTo(e);
		}

		internal void RaiseNavigatingFrom(NavigatingCancelEventArgs e)
		{
			OnNavigatingFrom(e);
		}

		internal void RaiseNavigatedFrom(NavigationEventArgs e)
		{
			OnNavigatedFrom(e);
		}

		internal void RaiseBackKeyPress(CancelEventArgs e)
		{
			BackKeyPress?.Invoke(this, e);
			OnBackKeyPress(e);
		}
	}
}
