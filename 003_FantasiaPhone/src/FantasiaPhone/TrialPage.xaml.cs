namespace FantasiaPhone
{
    using Fantasia.Imaging;
    using Microsoft.Phone.Controls;

    /// <summary>
    /// Shown instead of saving and sharing while the licence is a trial: Buy opens the store, Cancel
    /// goes back.
    /// </summary>
    public partial class TrialPage : PhoneApplicationPage
    {
        public TrialPage()
        {
            InitializeComponent();
            buyPrompt.Result += buyPrompt_Result;
        }

        private void buyPrompt_Result(IDialog sender, ResultType result, bool uiDismissed)
        {
            if (result == ResultType.Negative && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }
    }
}
