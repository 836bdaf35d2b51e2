/*
 * A user control whose code only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace FantasiaPhone
{
    public partial class OnlineUseTermsControl : UserControl
    {
        public OnlineUseTermsControl()
        {
            InitializeComponent();
        }
    }
}
