/*
 * Lets the user pick one of four FitOp values by button click. Each handler stores the choice
 * before invoking FitSelected, so a listener can read FitOp from inside that callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Adorners;

namespace FantasiaPhone
{
	public partial class FitSelectControl : UserControl
	{
        /// <summary>
        /// Invoked with no arguments after every choice. It must be assigned before any button is
        /// clicked, or the invocation fails on null.
        /// </summary>
        public NotificationHandler FitSelected;
        private FitOp _fitOp;

        public FitOp FitOp
        {
            get { return _fitOp; }
            set { _fitOp = value; }
        }

		public FitSelectControl()
		{
			// Required to initialize variables
			InitializeComponent();
		}

        private void fit_Click(object sender, RoutedEventArgs e)
        {
            _fitOp = FitOp.Fit;
            FitSelected();
        }

        private void fill_Click(object sender, RoutedEventArgs e)
        {
            _fitOp = FitOp.Fill;
            FitSelected();
        }

        private void fitVert_Click(object sender, RoutedEventArgs e)
        {
            _fitOp = FitOp.FitVert;
            FitSelected();
        }

        private void fillVert_Click(object sender, RoutedEventArgs e)
        {
            _fitOp = FitOp.FillVert;
            FitSelected();
        }
  
	}
}
