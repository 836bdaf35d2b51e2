/*
 * A user control loaded from its XAML markup, which can be created with or without an ad unit id.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;



namespace FantasiaPhone
{
    public partial class AdSmall : UserControl
    {
        private string _adUnitId;

        public AdSmall()
        {
            // Required to initialize variables
            InitializeComponent();
        }
        /// <summary>
        /// Runs the same XAML setup as the parameterless constructor, but first keeps the given id
        /// in the private field.
        /// </summary>
        public AdSmall(string adUnitId)
        {
            _adUnitId = adUnitId;
            InitializeComponent();
        }
    }
}
