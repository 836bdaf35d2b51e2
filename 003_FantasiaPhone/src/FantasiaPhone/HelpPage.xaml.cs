namespace FantasiaPhone
{
    using System.Windows.Input;
    using Microsoft.Phone.Controls;

    /// <summary>
    /// Shows the help a bubble at a time; a tap on the bubble continues with the next one, and after the last goes back.
    /// </summary>
    public partial class HelpPage : PhoneApplicationPage
    {
        private static readonly string[,] Steps =
        {
            { "painting", "Paint on the picture with a finger; hold a finger still to pick the colour under it." },
            { "brushes and effects", "The brush button chooses the brush and its colour, the effects button the effects." },
            { "files", "File opens a picture, takes one with the camera, starts a new one, saves and shares." },
        };

        private int _step;

        public HelpPage()
        {
            InitializeComponent();
            ShowStep();
            chatHelp.AnimateIn();
        }

        private void ShowStep()
        {
            chatHelp.Title = Steps[_step, 0];
            textHelp.Text = Steps[_step, 1];
        }

        private void chatHelp_Tap(object sender, GestureEventArgs e)
        {
            _step++;
            if (_step < Steps.GetLength(0))
            {
                ShowStep();
                chatHelp.AnimateNewContent();
            }
            else if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
