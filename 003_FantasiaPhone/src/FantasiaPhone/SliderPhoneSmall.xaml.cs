using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FantasiaPhone
{
    /// <summary>
    /// The compact slider of the brush panel: a press or drag along the track sets the value
    /// between Minimum and Maximum.
    /// </summary>
    public partial class SliderPhoneSmall : UserControl
    {
        public delegate void ValueChangedHandler(SliderPhoneSmall sender, double newValue);

        /// <summary>
        /// Raised whenever the value changes, from a drag or from code.
        /// </summary>
        public event ValueChangedHandler ValueChanged;

        private double _value;
        private bool _isDragging;

        public SliderPhoneSmall()
        {
            Minimum = 0;
            Maximum = 1;
            InitializeComponent();
            SizeChanged += (sender, e) => UpdateTrack();
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; }

        public double Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                    return;

                _value = value;
                UpdateTrack();

                if (ValueChanged != null)
                    ValueChanged(this, _value);
            }
        }

        private void UpdateTrack()
        {
            double width = ActualWidth;
            double fraction = Maximum > Minimum ? (_value - Minimum) / (Maximum - Minimum) : 0;
            fraction = fraction < 0 ? 0 : (fraction > 1 ? 1 : fraction);

            rectTrack.Width = width;
            rectFill.Width = fraction * width;
            Canvas.SetLeft(ellipseThumb, fraction * width - ellipseThumb.Width / 2);
        }

        private void SetValueFromPosition(Point position)
        {
            double fraction = ActualWidth > 0 ? position.X / ActualWidth : 0;
            fraction = fraction < 0 ? 0 : (fraction > 1 ? 1 : fraction);
            Value = Minimum + fraction * (Maximum - Minimum);
        }

        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDragging = true;
            LayoutRoot.CaptureMouse();
            SetValueFromPosition(e.GetPosition(LayoutRoot));
        }

        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragging)
                return;

            SetValueFromPosition(e.GetPosition(LayoutRoot));
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isDragging)
                return;

            _isDragging = false;
            LayoutRoot.ReleaseMouseCapture();
        }
    }
}
