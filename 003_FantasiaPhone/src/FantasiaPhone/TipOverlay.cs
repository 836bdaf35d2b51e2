/*
 * A user control that relays its two button clicks as two parameterless events, which the hosting
 * page subscribes to and clears again through ReleaseResources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FantasiaPhone
{
    public partial class TipOverlay : UserControl
    {
        public event NotificationHandler UseCurrent;
        public event NotificationHandler OpenOrTakePicture;

        public TipOverlay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by a page that is left while the overlay shows: the page's handlers are dropped.
        /// </summary>
        public void ReleaseResources()
        {
            // Assigning null drops every subscriber at once, so the overlay stops holding
            // references to the page's handlers.
            UseCurrent = null;
            OpenOrTakePicture = null;
        }

        private void UseCurrent_Click(object sender, RoutedEventArgs e)
        {
            // Raising is skipped when nothing is attached, for example after ReleaseResources, so
            // a click then does nothing.
            if (UseCurrent != null)
            {
                UseCurrent();
            }
        }
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            if (OpenOrTakePicture != null)
            {
                OpenOrTakePicture();
            }
        }
    }
}
