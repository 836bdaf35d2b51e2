/*
 * Lets the user pick a colour by dragging along a 364 by 60 colour strip bitmap, whose packed
 * pixels are read directly to get the chosen colour. Pressing the strip shows the picker element
 * and captures the pointer, moving updates the colour, and releasing restores the marker. Each
 * pointer-driven change raises ColorSelected, and PickingColor reports the start and end of a
 * drag. The colour can also be set in code, which moves the marker to the matching spot on the
 * strip, with or without raising ColorSelected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static FantasiaPhone.Globals;
using Fantasia.Imaging.Silverlight.Utilities;

namespace FantasiaPhone
{
    public partial class SmallColorPicker : UserControl
    {
        /// <summary>
        /// Receives true when a drag on the strip begins and false when it ends.
        /// </summary>
        public delegate void PickingColorHandler(bool isPickingColor);

        #region Events

        public event ColorSelectedHandler ColorSelected;
        public event PickingColorHandler PickingColor;
        public event EventHandler FullColorPickerClick;

        #endregion

        /* Fields */

        private Color _color = System.Windows.Media.Colors.White;
        /// <summary>
        /// When true, a button that raises FullColorPickerClick replaces the colour rectangle.
        /// </summary>
        private bool _canInvokeFullColorPicker;
        /// <summary>
        /// Packed pixels of the strip bitmap, row-major with 364 per row, indexed by UpdateColor.
        /// </summary>
        private int[] _linePickerPixels;
        private SolidColorBrush _rectColorFill;
        private SolidColorBrush _brushPicker;
        /// <summary>
        /// Set only between button-down and button-up on the strip, so moves without a press change
        /// nothing.
        /// </summary>
        private bool _isLeftButtonDownInWheel;

        //constructor
        public SmallColorPicker()
        {
            InitializeComponent();

            _linePickerPixels = Bitmaps.LineColorPicker.Pixels;

            // One brush fills both the rectangle and the ellipse stroke, so changing its colour
            // updates both together.
            _rectColorFill = new SolidColorBrush(_color);
            rectColor.Fill = _rectColorFill;
            ellipseColor.Stroke = _rectColorFill;

            _brushPicker = new SolidColorBrush();
            pickerColor.Stroke = _brushPicker;
        }

        #region Properties

        public bool CanInvokeFullColorPicker
        {
            get
            {
                return _canInvokeFullColorPicker;
            }
            set
            {
                // Returning early when nothing changes avoids toggling the visibilities for
                // nothing.
                if (_canInvokeFullColorPicker == value)
                    return;

                _canInvokeFullColorPicker = value;

                if (_canInvokeFullColorPicker)
                {
                    rectColor.Visibility = Visibility.Collapsed;
                    btnPicker.Visibility = Visibility.Visible;
                }
                else
                {
                    btnPicker.Visibility = Visibility.Collapsed;
                    rectColor.Visibility = Visibility.Visible;
                }
            }
        }

        public string Caption
        {
            get { return textCaption.Text; }
            set { textCaption.Text = value; }
        }

        #endregion

        /* Public method */

        public void UpdateValueNoEvents(Color newColor)
        {
            // Same steps as the Color setter except that ColorSelected is not raised, for callers
            // that sync the picker without causing a feedback loop.
            _color = newColor;
            _rectColorFill.Color = _color;

            int x, y;
            ColorHelper.GetLinePickerCoordinatesFromColor(_color.R, _color.G, _color.B, out x, out y);

            // The marker is shifted 16 up and left of the strip coordinates that match the colour.
            Canvas.SetLeft(panelMarker, x - 16);
            Canvas.SetTop(panelMarker, y - 16);
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                _rectColorFill.Color = _color;

                int x, y;
                ColorHelper.GetLinePickerCoordinatesFromColor(_color.R, _color.G, _color.B, out x, out y);

                Canvas.SetLeft(panelMarker, x - 16);
                Canvas.SetTop(panelMarker, y - 16);

                // Raises ColorSelected even when the new value equals the old one.
                ColorChanged();
            }
        }

        //execute when mouse moving on headline wheel
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isLeftButtonDownInWheel)
                return;

            UpdateColor(e.GetPosition(panelData));
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isLeftButtonDownInWheel = true;

            panelMarker.Visibility = Visibility.Collapsed;
            panelPicker.Visibility = Visibility.Visible;

            // Capturing the pointer keeps move and up events coming while the finger leaves the
            // strip, so the drag always ends through the button-up handler.
            panelTouchTarget.CaptureMouse();

            UpdateColor(e.GetPosition(panelData));

            // The colour is already updated before listeners hear that picking began.
            if (PickingColor != null)
                PickingColor(true);
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isLeftButtonDownInWheel = false;
            panelMarker.Visibility = Visibility.Visible;
            panelPicker.Visibility = Visibility.Collapsed;
            panelTouchTarget.ReleaseMouseCapture();

            if (PickingColor != null)
                PickingColor(false);
        }

        //update color
        private void UpdateColor(Point pos)
        {
            int x = (int)pos.X;
            int y = (int)pos.Y;

            // Clamping keeps the index inside the 364 by 60 bitmap, e.g. a pointer at (400, -5)
            // becomes (363, 0) and reads pixel 363.
            if (x < 0) x = 0;
            if (y < 0) y = 0;
            if (x >= 364) x = 363;
            if (y >= 60) y = 59;

            // Row-major index: a point at (10, 20) reads pixel 20 * 364 + 10 = 7290.
            int pixel = _linePickerPixels[y * 364 + x];
            // Red, green and blue come from bits 16 to 23, 8 to 15 and 0 to 7, and the cast keeps
            // only the low byte of each shift; alpha is always forced to 255.
            _color = Color.FromArgb(255, (byte)(pixel >> 16), (byte)(pixel >> 8), (byte)pixel);
            _rectColorFill.Color = _color;
            _brushPicker.Color = _color;

            Canvas.SetLeft(panelMarker, x - 16);
            Canvas.SetTop(panelMarker, y - 16);

            // The picker sits at the exact point, while the marker keeps its 16 offset.
            Canvas.SetLeft(panelPicker, x);
            Canvas.SetTop(panelPicker, y);

            ColorChanged();
        }

        private void ColorChanged()
        {
            if (ColorSelected != null)
                ColorSelected(this, Color);
        }

        private void btnPicker_Click(object sender, RoutedEventArgs e)
        {
            // Passes null as the event arguments.
            if (FullColorPickerClick != null)
                FullColorPickerClick(this, null);
        }
    }
}
