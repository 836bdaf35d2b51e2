using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FantasiaPhone
{
    public partial class TipControl : Grid
    {
        /// <summary>
        /// Shows a short text tip, restarting its animation on each call and hiding itself when the
        /// animation completes, when hidden in code, or when tapped.
        /// </summary>
        public TipControl()
        {
            // Required to initialize variables
            InitializeComponent();

            Storyboard.SetTarget(anim, this);
        }

        private void animTip_Completed(object sender, EventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        public void ShowTip(string text)
        {
            textTip.Text = text;
            Visibility = Visibility.Visible;
            // Stopping first restarts the animation from its start if a tip is already showing.
            animTip.Stop();
            animTip.Begin();
        }

        public void HideTip()
        {
            if (Visibility == Visibility.Collapsed)
                return;

            Visibility = Visibility.Collapsed;
            animTip.Stop();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hides without stopping the animation, so its completion later collapses the grid
            // again.
            Visibility = Visibility.Collapsed;
        }
    }
}
