/*
 * Hosts a phone page whose navigation overrides skip the base page handling whenever Globals flags
 * the navigation as fast app switching. Arrival is tested with one call, and leaving is tested
 * against the target URI.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;

namespace FantasiaPhone
{
    public partial class OverlayPage : PhoneApplicationPage
    {
        public OverlayPage()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The check runs before base on each arrival, and when it returns true the base
            // OnNavigatedTo is skipped entirely.
            if (Globals.GetIsFastAppSwitchingAndReset())
            {
                return;
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Leaving tests the destination URI, so OnNavigatingFrom and OnNavigatedFrom decide by
            // the same test.
            if (Globals.IsFastAppSwitchingUri(e.Uri))
            {
                return;
            }
            base.OnNavigatingFrom(e);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (Globals.IsFastAppSwitchingUri(e.Uri))
            {
                return;
            }
            base.OnNavigatedFrom(e);
        }

    }
}
