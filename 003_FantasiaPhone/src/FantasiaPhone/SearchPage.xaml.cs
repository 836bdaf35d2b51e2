/*
 * Shows the search page and skips the base navigation handling during fast app switching. On
 * arrival it asks Globals.GetIsFastAppSwitchingAndReset; on leaving it tests the navigation URI
 * with Globals.IsFastAppSwitchingUri.
 */
namespace FantasiaPhone
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;

    // Search page
    public partial class SearchPage : PhoneApplicationPage
    {
        // Constructor
        public SearchPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (Globals.GetIsFastAppSwitchingAndReset()) { return; }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (Globals.IsFastAppSwitchingUri(e.Uri)) { return; }
            base.OnNavigatingFrom(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (Globals.IsFastAppSwitchingUri(e.Uri)) { return; }
            base.OnNavigatedFrom(e);
        }
    }
}
