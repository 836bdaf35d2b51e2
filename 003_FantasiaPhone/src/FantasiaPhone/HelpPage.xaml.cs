namespace FantasiaPhone
{
    using Microsoft.Phone.Controls;

    public partial class HelpPage : PhoneApplicationPage
    {
        public HelpPage()
        {
            InitializeComponent();
        }
    }
}
