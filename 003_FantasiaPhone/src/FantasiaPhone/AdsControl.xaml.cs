/*
 * User control that keeps the ad unit id and buy-button flag it is given, then loads its layout;
 * its marketplace button starts a purchase through Globals.
 */
namespace FantasiaPhone
{
	using System.Windows;
	using System.Windows.Controls;
	using Microsoft.Phone.Controls;

	public partial class AdsControl : UserControl
	{
        private string _adUnitId;
        private bool _showBuyButton;

		public AdsControl(string adUnitId, bool showBuyButton)
		{
            _adUnitId = adUnitId;
            _showBuyButton = showBuyButton;
            InitializeComponent();
		}

		private void btnMarketplace_Click(object sender, RoutedEventArgs e)
		{
            Globals.MarketplaceBuy();
        }
	}
}
