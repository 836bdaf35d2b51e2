/*
 * Holds an editable point with a title and reports changes through two public delegate fields.
 * Assigning Value raises ValueChanged with the new coordinates, UpdateValueNoEvents stores them
 * silently, and the pick button raises EnterPickMode so an owner can start picking a position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FantasiaPhone
{
    public partial class PositionControl : UserControl
    {
        private Point _value = new Point();
        private string _title;
        public ValueChangedHandler ValueChanged;
        public EnterPickModeHandler  EnterPickMode;

        public delegate void ValueChangedHandler(PositionControl sender, double x, double y);
        public delegate void EnterPickModeHandler(PositionControl sender);

         public PositionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writes the fields of the stored Point struct in place, so an owner can sync the value
        /// from its own side without ValueChanged calling back into it.
        /// </summary>
        public void UpdateValueNoEvents(double x, double y)
        {
            _value.X = x;
            _value.Y = y;
        }

        public Point Value
        {
            get { return _value; }
            set 
            {
                _value = value;
                if (ValueChanged != null)
                {
                    ValueChanged(this, _value.X, _value.Y);
                }
            }

        }

        public string Title
        {
            get { return _title; }
            set 
            { 
                _title = value;
                textTitle.Text = _title;
            }
        }

        private void btnPick_Click(object sender, RoutedEventArgs e)
        {
            if (EnterPickMode != null)
            {
                EnterPickMode(this);
            }
        }
   }
}
