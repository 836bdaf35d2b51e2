/*
 * A colour picker built from two parts: a hue wheel bitmap and a fine area that blends the wheel
 * colour toward white and black. Dragging on the wheel calls SetColorWheelCoords. That method
 * keeps the point inside the wheel's circle and marks the cached colours dirty. Dragging in the
 * fine area sets ColorFineX and ColorFineY. WheelColor reads the bitmap pixel under the wheel
 * marker, and Color derives the final colour from it; both recompute only when dirty.
 * UpdateViewColors pushes the results into two shared brushes. ColorSelected fires only from
 * pointer input. SetFinePickerSideBySide swaps the fine area's axes, so call it before any
 * positions are set.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using Fantasia.Imaging.Silverlight.Utilities;

namespace FantasiaPhone
{
    public partial class CustomWheelColorPicker : Grid
    {
        public event ColorSelectedHandler ColorSelected;

        /// <summary>
        /// 291 is both the bitmap's row stride in WheelColor and the range of fine X.
        /// </summary>
        private const int WHEEL_AND_FINE_WIDTH = 291;
        private const int WHEEL_HEIGHT = 291;
        private const int WHEEL_RADIUS = 139;
        private const int FINE_HEIGHT = 96;

        /// <summary>
        /// Integer division puts the centre at (145, 145).
        /// </summary>
        private const int CX = WHEEL_AND_FINE_WIDTH / 2;
        private const int CY = WHEEL_HEIGHT / 2;

        /// <summary>
        /// Packed pixels of the wheel bitmap. This stays null when running in the design tool.
        /// </summary>
        private int[] _pixels;

        private const int _depth = 256;

        /// <summary>
        /// One brush paints both markers, the new-colour rectangle and the picker stroke, so
        /// setting its Color repaints them all. _brushResetSample shows the pure wheel colour.
        /// </summary>
        private SolidColorBrush _brush = new SolidColorBrush(Colors.White);
        private SolidColorBrush _brushResetSample = new SolidColorBrush(Colors.White);

        private Color _color = Colors.White;
        private Color _wheelColor = Colors.White;

        private bool _isFinePickerSideBySide = false;

        /// <summary>
        /// Dirty flags for the lazy getters. Every position change sets them, and the getters clear
        /// them after recomputing.
        /// </summary>
        private bool _colorInvalid = false;
        private bool _wheelColorInvalid = false;

        /// <summary>
        /// The wheel marker starts at the centre of the wheel.
        /// </summary>
        private int _colorX = WHEEL_AND_FINE_WIDTH / 2;
        private int _colorY = WHEEL_HEIGHT / 2;
        private int _colorFineX;
        private int _colorFineY;

        public CustomWheelColorPicker()
        {
            InitializeComponent();

            if (!DesignerProperties.IsInDesignTool)
            {
                _pixels = Globals.BitmapColorWheel.Pixels;
            }

            markerMain.Fill = _brush;
            markerMainFine.Fill = _brush;
            rectNewColor.Fill = _brush;
            pickerColor.Stroke = _brush;
            sampleColor.Fill = _brushResetSample;
        }

        public void SetFinePickerSideBySide()
        {
            // The fine picker is below the wheel by default (fits better in their original work on ActionScript).
            // Call this method to make the fine picker be side-by-side with the wheel.
            panelFineColor.Height = WHEEL_HEIGHT;
            panelFineColor.Width = FINE_HEIGHT;
            var m = panelFineColor.Margin;
            m.Left = WHEEL_AND_FINE_WIDTH + 43;
            panelFineColor.Margin = m;

            colorArea.Height = WHEEL_HEIGHT;
            colorArea.Width = FINE_HEIGHT;
            m = colorArea.Margin;
            m.Right = 24;
            m.Left = WHEEL_AND_FINE_WIDTH + 43;
            colorArea.Margin = m;

            m = rectNewColor.Margin;
            m.Top = 16;
            rectNewColor.Margin = m;

            m = panelTouchTarget.Margin;
            m.Top = 9;
            panelTouchTarget.Margin = m;

            m = panelWheel.Margin;
            m.Top = 16;
            panelWheel.Margin = m;

            m = imgWheel.Margin;
            m.Top = 16;
            imgWheel.Margin = m;

            // The gradients turn with the panel: white now runs left to right and black top to
            // bottom. This matches the axis swap in UpdateColorFine.
            brushWhite.StartPoint = new Point(0, 0);
            brushWhite.EndPoint = new Point(1, 0);
            brushBlack.StartPoint = new Point(1, 0);
            brushBlack.EndPoint = new Point(1, 1);

            // Layout code reads this flag. Markers placed before this call keep their old-layout
            // positions until they are moved again.
            _isFinePickerSideBySide = true;
        }
        public Color Color
        {
            get
            {
                // Computes first the white blend from fine Y, then the black scale from fine X.
                // Alpha comes from the wheel pixel unchanged.
                if (_colorInvalid)
                {
                    // Get neutral color from wheel, depending on the Y pos of the color fine picker mark.
                    _color = WheelColor;

                    // Example: fine Y 48 gives 0.5, so a wheel R of 100 becomes 255*0.5 + 100*0.5
                    // = 177 after truncation.
                    float finePercentage = _colorFineY / (float)FINE_HEIGHT;
                    _color.R = (byte)(byte.MaxValue * finePercentage + _color.R * (1f - finePercentage));
                    _color.G = (byte)(byte.MaxValue * finePercentage + _color.G * (1f - finePercentage));
                    _color.B = (byte)(byte.MaxValue * finePercentage + _color.B * (1f - finePercentage));

                    // Add black, depending on the X pos of the color fine picker mark.
                    finePercentage = _colorFineX / (float)(WHEEL_AND_FINE_WIDTH);
                    finePercentage = 1f - finePercentage;
                    _color.R = (byte)(_color.R * finePercentage);
                    _color.G = (byte)(_color.G * finePercentage);
                    _color.B = (byte)(_color.B * finePercentage);

                    _colorInvalid = false;
                }
                return _color;
            }
            set
            {
                // ColorHelper maps RGB to a wheel point plus fine coordinates. Each of the three
                // assignments below refreshes the brushes. Setting the colour here does not raise
                // ColorSelected.
                int x, y, colorFineX, colorFineY;
                ColorHelper.GetWheelCoordinatesFromColor(value.R, value.G, value.B, out x, out y, out colorFineX, out colorFineY);
                SetColorWheelCoords(x, y);
                ColorFineX = colorFineX;
                ColorFineY = colorFineY;
            }
        }

        private Color WheelColor
        {
            get
            {
                if (_wheelColorInvalid)
                {
                    // assign neutral color from wheel.
                    int pixelIndex = _colorY * WHEEL_AND_FINE_WIDTH + _colorX;

                    if (pixelIndex < 0)
                    {
                        pixelIndex = 0;
                    }
                    else if (pixelIndex >= _pixels.Length)
                    {
                        pixelIndex = _pixels.Length - 1;
                    }

                    // Pixels are packed ARGB: alpha in the top byte, then red, green and blue.
                    uint color = (uint)_pixels[pixelIndex];

                    _wheelColor.A = (byte)(color >> 24);
                    _wheelColor.R = (byte)((color >> 16) & 0xFF);
                    _wheelColor.G = (byte)((color >> 8) & 0xFF);
                    _wheelColor.B = (byte)(color & 0xFF);

                    _wheelColorInvalid = false;
                }
                return _wheelColor;
            }
        }

        /// <summary>
        /// Keeps the point inside a circle of radius 139 around the centre, then clamps it to the
        /// bitmap. Example: (345, 145) becomes offset (200, 0); 200² exceeds 139², so it is pulled
        /// back to (139, 0) and ends at (284, 145).
        /// </summary>
        public void SetColorWheelCoords(int x, int y)
        {
            // First, translate the coordinates in relation to the center of the wheel.
            x -= CX;
            y -= CY;

            // Atan2 is skipped when x is 0; on that line y is capped to the radius either way.
            if (x == 0)
            {
                if (y > WHEEL_RADIUS)
                {
                    y = WHEEL_RADIUS;
                }
                else if (y < -WHEEL_RADIUS)
                {
                    y = -WHEEL_RADIUS;
                }
            }
            else
            {
                int mag2 = x * x + y * y;
                if (mag2 > WHEEL_RADIUS * WHEEL_RADIUS)
                {
                    // Normalize vector to be the size we need.
                    float theta = (float)Math.Atan2(y, x);
                    // Truncating the cos/sin result can land a pixel inside the radius, never
                    // outside it.
                    x = (int)(WHEEL_RADIUS * Math.Cos(theta));
                    y = (int)(WHEEL_RADIUS * Math.Sin(theta));
                }
            }

            x += CX;
            y += CY;

            _colorX = x;
            _colorY = y;

            // Clamp wheel color.
            if (_colorX < 0)
            {
                _colorX = 0;
            }
            if (_colorX >= WHEEL_AND_FINE_WIDTH)
            {
                _colorX = WHEEL_AND_FINE_WIDTH - 1;
            }

            if (_colorY < 0)
            {
                _colorY = 0;
            }
            // Y is bounded by the width constant, which equals WHEEL_HEIGHT.
            if (_colorY >= WHEEL_AND_FINE_WIDTH)
            {
                _colorY = WHEEL_AND_FINE_WIDTH - 1;
            }

            // Move color marker to the new place.
            Canvas.SetLeft(markerMain, _colorX - 16);
            Canvas.SetLeft(markerShadow, _colorX - 16 + 1);

            Canvas.SetLeft(picker, _colorX); // Canvas's X, Y is already at the top right corner of the color picker circle.
            Canvas.SetTop(markerMain, _colorY - 16);
            Canvas.SetTop(markerShadow, _colorY - 16);

            // The picker sits beside the wheel point in side-by-side mode and below it otherwise.
            if (_isFinePickerSideBySide)
            {
                Canvas.SetTop(picker, _colorY + 16);
            }
            else
            {
                Canvas.SetTop(picker, _colorY + FINE_HEIGHT + 35);
            }

            // Both caches are invalidated before UpdateViewColors so that it reads fresh values.
            _wheelColorInvalid = true;
            _colorInvalid = true;

            UpdateViewColors();
        }

        public int ColorX
        {
            get
            {
                return _colorX;
            }
        }

        public int ColorY
        {
            get
            {
                return _colorY;
            }
        }

        public int ColorFineX
        {
            get
            {
                return _colorFineX;
            }
            set
            {
                // Clamped to 0..290. In side-by-side mode fine X moves the markers vertically,
                // because the panel is turned.
                _colorFineX = value;

                // Clamp fine color
                if (_colorFineX < 0)
                {
                    _colorFineX = 0;
                }
                if (_colorFineX >= WHEEL_AND_FINE_WIDTH)
                {
                    _colorFineX = WHEEL_AND_FINE_WIDTH - 1;
                }

                if (_isFinePickerSideBySide)
                {
                    Canvas.SetTop(markerMainFine, _colorFineX - 16);
                    Canvas.SetTop(markerShadowFine, _colorFineX - 16 + 1);

                    Canvas.SetTop(picker, _colorFineX); // Canvas's X, Y is already at the top right corner of the color picker circle.
                }
                else
                {
                    Canvas.SetLeft(markerMainFine, _colorFineX - 16);
                    Canvas.SetLeft(markerShadowFine, _colorFineX - 16 + 1);

                    Canvas.SetLeft(picker, _colorFineX); // Canvas's X, Y is already at the top right corner of the color picker circle.
                }

                _colorInvalid = true;

                UpdateViewColors();
            }
        }

        public int ColorFineY
        {
            get
            {
                return _colorFineY;
            }
            set
            {
                // Clamped to 0..95. The picker follows only during an active fine-area drag, so
                // values set through the Color setter leave it in place.
                _colorFineY = value;

                // Clamp fine color
                if (_colorFineY < 0)
                {
                    _colorFineY = 0;
                }

                if (_colorFineY >= FINE_HEIGHT)
                {
                    _colorFineY = FINE_HEIGHT - 1;
                }

                if (_isFinePickerSideBySide)
                {
                    Canvas.SetLeft(markerMainFine, _colorFineY - 16);
                    Canvas.SetLeft(markerShadowFine, _colorFineY - 16);

                    //copy the x pos to the y pos of the wheel picker
                    //but only if we're already actively dragging in the fine color picker
                    if(_isLeftButtonDownInFineColor)
                        Canvas.SetLeft(picker, WHEEL_AND_FINE_WIDTH + 43 + _colorFineY); // Canvas's X, Y is already at the top right corner of the color picker circle.
                }
                else
                {
                    Canvas.SetTop(markerMainFine, _colorFineY - 16);
                    Canvas.SetTop(markerShadowFine, _colorFineY - 16);

                    //copy the y pos to the x pos of the wheel picker
                    //but only if we're already actively dragging
                    if(_isLeftButtonDownInFineColor)
                        Canvas.SetTop(picker, _colorFineY); // Canvas's X, Y is already at the top right corner of the color picker circle.
                }

                _colorInvalid = true;

                UpdateViewColors();
            }
        }

        /// <summary>
        /// The position is relative to panelWheel, so it maps straight onto bitmap pixels.
        /// </summary>
        private void UpdateColor(Point pos)
        {
            SetColorWheelCoords((int)pos.X, (int)pos.Y);
            InvokeColorChanged();
        }

        private void UpdateColorFine(Point pos)
        {
            int x = (int)pos.X;
            int y = (int)pos.Y;

            // The turned panel's screen Y drives fine X (black) and screen X drives fine Y
            // (white).
            if (_isFinePickerSideBySide)
            {
                int temp = x;
                x = y;
                y = temp;
            }

            ColorFineX = x;
            ColorFineY = y;

            InvokeColorChanged();
        }

        /// <summary>
        /// Reading Color here triggers the lazy recompute if the cache is dirty.
        /// </summary>
        public void InvokeColorChanged()
        {
            if( ColorSelected != null)
                ColorSelected(this, Color);
        }

        private void UpdateViewColors()
        {
            // WheelColor is refreshed first; the Color getter would read it anyway.
            _brushResetSample.Color = WheelColor;
            _brush.Color = Color;
        }

        private void Wheel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isLeftButtonDownInWheel)
                return;

            UpdateColor(e.GetPosition(panelWheel));
        }

        /// <summary>
        /// Capturing the mouse keeps move and up events coming while the drag leaves the panel. The
        /// marker is hidden and the picker is shown for the length of the drag.
        /// </summary>
        private void Wheel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isLeftButtonDownInWheel = true;

            markerMain.Visibility = System.Windows.Visibility.Collapsed;
            markerShadow.Visibility = System.Windows.Visibility.Collapsed;

            panelPicker.Visibility = System.Windows.Visibility.Visible;

            panelTouchTarget.CaptureMouse();
            UpdateColor(e.GetPosition(panelWheel));
        }

        private void Wheel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isLeftButtonDownInWheel = false;

            markerMain.Visibility = System.Windows.Visibility.Visible;
            markerShadow.Visibility = System.Windows.Visibility.Visible;

            panelPicker.Visibility = System.Windows.Visibility.Collapsed;

            panelTouchTarget.ReleaseMouseCapture();
        }

        /// <summary>
        /// Gates Wheel_MouseMove so that hovering without a press changes nothing.
        /// </summary>
        private bool _isLeftButtonDownInWheel = false;

        #region fine color area mouse handling
        private void panelFineColor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isLeftButtonDownInFineColor = true;

            markerMainFine.Visibility = System.Windows.Visibility.Collapsed;
            markerShadowFine.Visibility = System.Windows.Visibility.Collapsed;

            //reveal the wheel picher
            panelPicker.Visibility = System.Windows.Visibility.Visible;
            
            var p = e.GetPosition(panelFineColor);
            panelFineColor.CaptureMouse();
            UpdateColorFine(p);
        }

        private void panelFineColor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isLeftButtonDownInFineColor = false;

            markerMainFine.Visibility = System.Windows.Visibility.Visible;
            markerShadowFine.Visibility = System.Windows.Visibility.Visible;

            //hide the wheel picker
            panelPicker.Visibility = System.Windows.Visibility.Collapsed;

            // Releasing capture ends the drag; later moves are ignored because the flag is now
            // false.
            panelFineColor.ReleaseMouseCapture();
        }

        private void panelFineColor_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isLeftButtonDownInFineColor)
                return;

            UpdateColorFine(e.GetPosition(panelFineColor));
        }

        /// <summary>
        /// Gates both the fine-area MouseMove and the picker-follow logic in ColorFineY.
        /// </summary>
        private bool _isLeftButtonDownInFineColor = false;
        #endregion
    }
}
