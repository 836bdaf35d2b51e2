/*
 * Loads app settings from Globals into the page's controls and writes them back in
 * OnNavigatingFrom, except sampling quality, which the fidelity radio handlers store at once.
 * Panels are shown or hidden by device memory and by a hidden unlock that needs taps on two
 * buttons. The constructor's order matters: the initializing flag covers only InitializeComponent,
 * the auto-resolution handlers are attached before that checkbox is set, and the unlocked block
 * runs last so it can reveal panels hidden earlier.
 */
namespace FantasiaPhone
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Fantasia.Imaging.Silverlight.Utilities;

    // Settings page - experimental features are unlocked by tapping two hidden buttons
    public partial class SettingsPage : PhoneApplicationPage
    {
        // Set to true when unlocked
        private bool unlock1Done = false;
        // Set to true when unlocked
        private bool unlock2Done = false;

        // Constructor
        public SettingsPage()
        {
            // Only InitializeComponent runs with the flag set. The IsChecked assignments further
            // down run after it is cleared, so any fidelity Checked handler they raise does write
            // Globals.SamplingQuality.
            _isInitializing = true;
            InitializeComponent();
            _isInitializing = false;

            chkShowPreviewWhenPainting.IsChecked = Globals.ShowPreviewWhenPainting;
            chkShowFullscreenNotification.IsChecked = Globals.ShowExitFullscreenNotification;
            chkConfirmExit.IsChecked = Globals.ConfirmExit;
            chkRunWhenLocked.IsChecked = Globals.RunWhenLocked;

            // Qualities are kept as whole percentages and shown as fractions: a stored 85 gives a
            // slider value of 0.85, which OnNavigatingFrom turns back into 85.
            sliderQualityPhone.Value = Globals.SaveToPhoneJpegQuality * 0.01;
            sliderQualityOnline.Value = Globals.ShareOnlineJpegQuality * 0.01;

            // Normal sized phones do not have any access to Fidelity stuff because they do not have enough memory
            if (Globals.IsMaxMem90Mb) { panelQuality.Visibility = Visibility.Collapsed; }
            // Otherwise the 1080p option stays hidden unless unlocked
            else
            {
                if (Globals.IsMaxMem150Mb) { panel1080p.Visibility = Visibility.Collapsed; }
                panel1080p.Visibility = Visibility.Collapsed;
            }

            // A radio is set to true only when SamplingQuality equals one of the four values; any
            // other value sets none of them to true.
            radioNormalFidelity.IsChecked = Globals.SamplingQuality == NORMAL;
            radioMediumFidelity.IsChecked = Globals.SamplingQuality == 1366;
            radioHighFidelity.IsChecked = Globals.SamplingQuality == HIGH;
            radioMaxFidelity.IsChecked = Globals.SamplingQuality == MAX;

            // Handlers are attached before IsChecked is set, so a stored true for auto-resolution
            // runs the Checked handler now, disabling the radios and forcing Normal.
            chkAutoResolution.Checked += new RoutedEventHandler(chkAutoResolution_Checked);
            chkAutoResolution.Unchecked += new RoutedEventHandler(chkAutoResolution_Unchecked);
            chkAutoResolution.IsChecked = Globals.IsResolutionAutoManaged;

            // Runs after the memory checks, so an unlocked device shows the quality, 1080p and
            // max-fidelity panels even when they were collapsed above.
            if (Globals.HiddenStuffUnlocked)
            {
                panelQuality.Visibility = Visibility.Visible;
                panel1080p.Visibility = Visibility.Visible;
                panelMaxFidelity.Visibility = Visibility.Visible;

                panelExperimental.Visibility = Visibility.Visible;
                chkSaveNonSquare.IsChecked = Globals.ApplySquareImageWorkaround;
            }
        }

        // When user turns auto-mode on, don't let them click the Fidelity radio buttons
        void chkAutoResolution_Checked(object sender, RoutedEventArgs e)
        {
            radioNormalFidelity.IsEnabled = false;
            radioMediumFidelity.IsEnabled = false;
            radioHighFidelity.IsEnabled = false;
            radioMaxFidelity.IsEnabled = false;
            // Initialization has finished by now, so when Normal was not already checked its
            // handler runs and turning auto mode on also stores NORMAL (1024) in
            // Globals.SamplingQuality.
            radioNormalFidelity.IsChecked = true;
        }

        // When user turns auto-mode off, let the Fidelity controls be clicked normally
        void chkAutoResolution_Unchecked(object sender, RoutedEventArgs e)
        {
            radioNormalFidelity.IsEnabled = true;
            radioMediumFidelity.IsEnabled = true;
            radioHighFidelity.IsEnabled = true;
            radioMaxFidelity.IsEnabled = true;
        }

        // Always save settings when leaving the page
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            Globals.ShowPreviewWhenPainting = chkShowPreviewWhenPainting.IsChecked == true;
            Globals.ShowExitFullscreenNotification = chkShowFullscreenNotification.IsChecked == true;
            Globals.ConfirmExit = chkConfirmExit.IsChecked == true;
            Globals.RunWhenLocked = chkRunWhenLocked.IsChecked == true;

            // Slider fractions go back to percentages, e.g. 0.854 becomes 85.4, which
            // ImageMath.RobustRound rounds to a whole number.
            Globals.SaveToPhoneJpegQuality = ImageMath.RobustRound(sliderQualityPhone.Value * 100);
            Globals.ShareOnlineJpegQuality = ImageMath.RobustRound(sliderQualityOnline.Value * 100);

            Globals.IsResolutionAutoManaged = chkAutoResolution.IsChecked == true;
            // The workaround checkbox is loaded only when unlocked, so only then is its value
            // written back; otherwise the stored setting is left as it is.
            if (Globals.HiddenStuffUnlocked)
            {
                Globals.ApplySquareImageWorkaround = chkSaveNonSquare.IsChecked == true;
            }
            // Tilt is turned off on leaving and back on in OnNavigatedTo, so it is enabled only
            // while the page is shown.
            TiltEffect.SetIsTiltEnabled(panel, false);

            base.OnNavigatingFrom(e);
        }

        // Enable tilting when arriving on the page
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Unlike the search page, this page clears the fast-app-switching flag and always runs
            // its own arrival steps.
            Globals.ResetFastAppSwitchingFlag();
            TiltEffect.SetIsTiltEnabled(panel, true);

            base.OnNavigatedTo(e);
        }

        // Let the user give feedback by voting on features
        private void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            Globals.FeedbackVoteOnFeatures();
        }

        // When both hidden buttons have been clicked, the experimental features below unlock
        private void unlock1_Click(object sender, RoutedEventArgs e)
        {
            // Both flags start false and live on this page instance, so the two buttons can be
            // tapped in either order but on the same page object. The second tap shows the
            // experimental panel and stores the unlock in Globals.
            unlock1Done = true;
            if (unlock1Done && unlock2Done) { panelExperimental.Visibility = Visibility.Visible; Globals.HiddenStuffUnlocked = true; }
        }
        private void unlock2_Click(object sender, RoutedEventArgs e)
        {
            unlock2Done = true;
            if (unlock1Done && unlock2Done) { panelExperimental.Visibility = Visibility.Visible; Globals.HiddenStuffUnlocked = true; }
        }

        #region Quality / Resolution stuff...
        // Sampling quality values for the Fidelity levels
        private const int NORMAL = 1024;
        private const int HIGH = 1920;
        private const int MAX = 4096;

        // Keeps the radio button handlers quiet while the page is being initialized
        private bool _isInitializing;

        private void radioNormalFidelity_Checked(object sender, RoutedEventArgs e)
        {
            // Ignores Checked events raised while InitializeComponent builds the page, so building
            // the controls does not overwrite the stored sampling quality.
            if (_isInitializing) return;
            Globals.SamplingQuality = NORMAL;
        }

        private void radioMediumFidelity_Checked(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;
            Globals.SamplingQuality = 1366;
        }

        private void radioHighFidelity_Checked(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;
            Globals.SamplingQuality = HIGH;
        }

        private void radioMaxFidelity_Checked(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;
            Globals.SamplingQuality = MAX;
        }
        #endregion

        private void btnResetSettings_Click(object sender, RoutedEventArgs e)
        {
            Globals.ResetBrushSettings();
            MessageBox.Show("Brush settings are now set to their default values. You may need to switch to another brush and back to the current brush for the settings to take effect.", "Reset complete", MessageBoxButton.OK);
        }

        private void btnResetHelpTips_Click(object sender, RoutedEventArgs e)
        {
            Globals.ResetHelpTips();
            MessageBox.Show("All help tips will now show up again. Note that some tips show when you start Fantasia", "Reset complete", MessageBoxButton.OK);
        }

        private void btnPinAbstractTile_Click(object sender, RoutedEventArgs e)
        {
            // Remove an existing abstract tile first
            foreach (var item in Microsoft.Phone.Shell.ShellTile.ActiveTiles)
            {
                // Matches the query text that the Create call below puts in the tile URI, and
                // deletes at most one tile. This means Create is not called while a tile with the
                // same navigation URI is pinned.
                if (item.NavigationUri.ToString().Contains("FanIconId=Abstract"))
                {
                    item.Delete();
                    break;
                }
            }

            // Create the tile and pin it to Start
            Microsoft.Phone.Shell.StandardTileData tileData = new Microsoft.Phone.Shell.StandardTileData
            {
                Title = "Fantasia Painter",
                BackgroundImage = new Uri("ApplicationIconAbstract.png", UriKind.Relative),
                Count = 0,
                BackTitle = null,
                BackBackgroundImage = null,
                BackContent = null
            };

            Microsoft.Phone.Shell.ShellTile.Create(new Uri("/MainPage.xaml?FanIconId=Abstract", UriKind.Relative), tileData);
        }
    }
}
