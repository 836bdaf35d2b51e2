/*
 * Wraps two radio buttons as a two-way switch for an Orientation value. Setting the Orientation
 * property checks the matching radio button and raises ValueChanged. A tap on a radio button goes
 * through the same setter, so both paths end in one event.
 */
namespace FantasiaPhone
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    // Horizontal/Vertical switch control
    public partial class OrientationControl : StackPanel
    {
        public delegate void ValueChangedHandler(OrientationControl sender, System.Windows.Controls.Orientation newValue);

        public event ValueChangedHandler ValueChanged;

        /// <summary>
        /// Set while the setter checks a radio button, so the Checked handlers ignore the change
        /// the setter itself caused. Without it they would call the setter again and raise
        /// ValueChanged twice.
        /// </summary>
        private bool _inUpdate = false;

        private System.Windows.Controls.Orientation _orientation;
        public System.Windows.Controls.Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                _orientation = value;

                _inUpdate = true;
                if (_orientation == Orientation.Horizontal) { this.radioHoriz.IsChecked = true; }
                else { this.radioVert.IsChecked = true; }
                _inUpdate = false;

                if (ValueChanged != null) { ValueChanged(this, _orientation); } 
            }
        }

        public OrientationControl()
        {
            this.InitializeComponent();
        }

        private void radioHoriz_Checked(object sender, RoutedEventArgs e)
        {
            if (_inUpdate) { return; }
            this.Orientation = Orientation.Horizontal;
        }

        private void radioVert_Checked(object sender, RoutedEventArgs e)
        {
            if (_inUpdate) { return; }
            this.Orientation = Orientation.Vertical;
        }
    }
}
