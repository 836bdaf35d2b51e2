namespace FantasiaPhone
{
    using System;
    using System.IO.IsolatedStorage;
    using System.Resources;
    using System.Windows;
    using System.Windows.Navigation;
    using Fantasia.Imaging.Silverlight;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;

    public partial class App : Application
	{
        private bool phoneApplicationInitialized = false;

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            // Global handler for uncaught exceptions. 
            this.UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // This is the first event raised when the app starts.
            // We must attempt to load state if needed in this event.
            Globals._isFastAppSwitchingDontUseInPages = false;
            // Launching is the first event on a fresh start, so state saved by an earlier session
            // must be restored here.
            Globals.LoadStateIfNeeded();
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Assume that if we are activated that it was likely due to fast app switching (back button.)
            Globals._isFastAppSwitchingDontUseInPages = e.IsApplicationInstancePreserved;

            // We must attempt to load state if needed in this event.
            // Yes, this may not actually be needed for this case, but it doesn't hurt anything.
            Globals.LoadStateIfNeeded();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Assume that whenever the app is deactivated, it is due to going to the tray or something
            // which requires us to save image state.
            Globals._isFastAppSwitchingDontUseInPages = true;

            // Deactivation may be followed by tombstoning or termination with no further event, so
            // state must be saved now.
            Globals.SaveState();
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // Closing is a real exit, not a switch, so the flag is cleared before saving.
            Globals._isFastAppSwitchingDontUseInPages = false;
            Globals.SaveState();
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                // The report itself may throw; an exception escaping this handler is swallowed so
                // the failure path does not fault again.
                try
                {
                    Globals.PromptUserAndReportError(null, e.Exception, true);
                    // Marking handled keeps the app running after the user has been told.
                    e.Handled = true;
                }
                catch
                {
                    // We can't do anything here so it's safer to ignore it and let the "program" handle it.
                }
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Exception happened - break and hopefully view callstack.
                System.Diagnostics.Debugger.Break();
            }
            else
            {
                try
                {
                    Globals.PromptUserAndReportError(null, e.ExceptionObject, true);
                    // Marking the exception handled stops the runtime from terminating the app.
                    e.Handled = true;
                }
                catch { }
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;
            // RootVisual is not set here; CompleteInitializePhoneApplication assigns it after the
            // first navigation so nothing renders before content exists.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            // The mapper must be in place before the first navigation so file association launch
            // URIs are rewritten.
            RootFrame.UriMapper = new CustomURIMapper();
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

    }
}
