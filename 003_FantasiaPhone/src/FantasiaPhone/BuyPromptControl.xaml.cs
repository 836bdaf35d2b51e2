/*
 * Presents a purchase prompt as a dialog. The marketplace button raises Result as Positive and
 * then calls Globals.MarketplaceBuy. The cancel button raises only a Negative Result. The
 * lifecycle hooks do nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace FantasiaPhone
{
    using Phone = global::Microsoft.Phone.Controls;

    public partial class BuyPromptControl : UserControl, global::Fantasia.Imaging.IDialog
    {
        public BuyPromptControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Result is raised before MarketplaceBuy is called, so every subscribed handler runs
        /// first. With no subscribers, only the purchase call happens.
        /// </summary>
        private void btnMarketplace_Click(object sender, RoutedEventArgs e)
        {
            if (this.Result != null)
            {
                this.Result(this, global::Fantasia.Imaging.ResultType.Positive, true);
            }
            global::FantasiaPhone.Globals.MarketplaceBuy();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.Result != null)
            {
                this.Result(this, global::Fantasia.Imaging.ResultType.Negative, true);
            }
        }

        #region IDialog Members

        public FrameworkElement Element
        {
            // The control returns itself as the dialog's visual element.
            get { return this; }
        }

        public event global::Fantasia.Imaging.DialogResultHandler Result;

        #endregion

        public void OnDisplaying()
        {
        }

        public void OnHiding()
        {
        }

        public bool BackKeyPressed()
        {
            return false;
        }

        public void OnDisplayed()
        {
        }
    }
}
