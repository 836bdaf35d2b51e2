/*
 * A button that shows a one-time tip: on click it collapses itself, invokes TipShown, then shows
 * Tip in a message box titled with Title.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
namespace FantasiaPhone
{
    public partial class InfoTipControl : Button
    {
        #region Notification Events
        /// <summary>
        /// This is a public delegate field rather than an event, so outside code can assign or
        /// invoke it directly.
        /// </summary>
        public NotificationHandler TipShown;
        #endregion

        #region Public Methods
        public InfoTipControl()
        {
            InitializeComponent();
        }
        public string Title
        {
            get { return textTitle.Text; }
            set { textTitle.Text = value; }
        }
        public string Tip { get; set; }
        #endregion

        #region User Interaction
        private void btnTipPicker_Click(object sender, RoutedEventArgs e)
        {
            Visibility = System.Windows.Visibility.Collapsed;
            
            if(TipShown != null)
                TipShown();
        
            MessageBox.Show(Tip + "\nThis is a one-time tip", "Tip: " + Title, MessageBoxButton.OK);
        }
        #endregion
    }
}
