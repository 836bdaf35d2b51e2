/*
 * Provides a vertical colour strip: a touch reads a colour from the shared line-picker bitmap
 * pixels, moves a marker filled with that colour, and raises ColorSelected. Pressing captures the
 * mouse and shows the marker, moving updates only while pressed, and releasing hides the marker.
 * Setting Color from code places the marker at the strip position for that colour and raises
 * ColorSelected as well.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Fantasia.Imaging.Silverlight.Utilities;

namespace FantasiaPhone
{
    public partial class SmallColorPickerVert : UserControl
    {
        public event ColorSelectedHandler ColorSelected;

        public SmallColorPickerVert()
        {
            InitializeComponent();
            _linePickerPixels = Globals.Bitmaps.LineColorPicker.Pixels;
            _brushPicker = new SolidColorBrush();
            pickerColor.Stroke = _brushPicker;

        }
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                // A colour set in code left the picker mark where the last touch was; it now goes to
                // the place on the strip that shows the colour (the strip is the line picker turned
                // upright, as in UpdateColor).
                int x, y;
                ColorHelper.GetLinePickerCoordinatesFromColor(_color.R, _color.G, _color.B, out x, out y);
                _brushPicker.Color = _color;
                // Inverts UpdateColor's mapping, treating the helper's y as the bitmap row and its
                // x as the column.
                Canvas.SetLeft(panelPicker, 60 - y - 1);
                Canvas.SetTop(panelPicker, x);
                ColorChanged();
            }
        }

        private Color _color = Colors.White;

        private int[] _linePickerPixels;
        private SolidColorBrush _brushPicker;
        private bool _isLeftButtonDownInWheel;



        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isLeftButtonDownInWheel)
            {
                return;
            }

            UpdateColor(e.GetPosition(panelData));
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isLeftButtonDownInWheel = true;
            panelPicker.Visibility = Visibility.Visible;
            panelTouchTarget.CaptureMouse();
            UpdateColor(e.GetPosition(panelData));
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isLeftButtonDownInWheel = false;
            panelPicker.Visibility = Visibility.Collapsed;
            panelTouchTarget.ReleaseMouseCapture();
        }

        void UpdateColor(Point pos)
        {
            int x = (int)pos.X;
            int y = (int)pos.Y;

            //квадрат должен быть 60х364

            if (x < 0)
            { x = 0;};
            if (y < 0)
            {y = 0;};
            if (x >= 60)
            { x = 60 - 1;};
            if (y >= 364)
            { y = 364 - 1; }
           

            // The bitmap is stored sideways in rows of 364, so screen x picks row 59 - x and
            // screen y picks the column. A touch at (10, 100) reads index 49*364+100 = 17936, and
            // the clamped corner (0, 363) reads 21839, the last of 60*364 pixels.
            int pixel = _linePickerPixels[(60 - x-1) * 364 + y];

            // Red, green and blue come from bits 16-23, 8-15 and 0-7 of the pixel; the byte casts
            // drop the higher bits, and alpha is always forced to 255.
            _color = Color.FromArgb(255,
                                            (byte)(pixel >> 16),
                                            (byte)(pixel >> 8),
                                            (byte)pixel
                                            );

            _brushPicker.Color = _color;
            Canvas.SetLeft(panelPicker, x);
            Canvas.SetTop(panelPicker, y);

            ColorChanged();
        }

        private void ColorChanged()
        {
            if (ColorSelected != null)
            {
                ColorSelected(this, Color);
            }

        }


    }


}
