/*
 * A brush that outlines a rectangle for each stroke segment with four antialiased lines. The
 * corners are the previous and current points, each offset by half the segment vector rotated 90
 * degrees. In Rainbow mode the colour follows the segment's direction. Otherwise it uses the
 * colour last assigned through Color. Either way, the colour is packed into _srb and _sg, the form
 * DrawingHelper.AALine takes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Controls;


using Fantasia;
using Fantasia.Brushes;
using FantasiaPhone;
using Fantasia.Utilities;
using Fantasia.Imaging;

using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Utilities;
using Fantasia.Imaging.Silverlight.Filters.Effects.Phone;


namespace Fantasia.Brushes
{
    public class SquaresBrush : ProceduralBrush, IColorBrush, IModeBrush
    {
        #region Private Data
        /// <summary>
        /// Channel copies used to build _srb and _sg. They are refreshed by the Color setter and,
        /// in Rainbow mode, on every Stroke.
        /// </summary>
        private int _r = 0;
        private int _g = 0;
        private int _b = 0;
        /// <summary>
        /// Red sits in bits 16 to 23 and blue in the low byte. For example, R=255 and B=16 give
        /// 0xFF0010. Green is passed separately in _sg.
        /// </summary>
        private uint _srb = 0;
        private uint _sg = 0;
        private BrushMode _mode = BrushMode.Rainbow;

        Random _random = new Random();       

        /// <summary>
        /// Its first gradient stop holds the brush colour, which the Color getter returns. The
        /// other two stops stay fixed.
        /// </summary>
        LinearGradientBrush _brush = new LinearGradientBrush();
        #endregion

        #region Constructors
        public SquaresBrush()
            : base()
        {
            this.SupportsReset = false;
            this.PreviewStrokesData = ProceduralBrush.SquaresStrokes;
            // Limits a segment to a squared length of 900, that is, 30 pixels.
            this.MaximumStrokeLengthSquared = 30 * 30;

            _brush.GradientStops.Add(new GradientStop() { Color = Colors.Black, Offset = 0 });
            _brush.GradientStops.Add(new GradientStop() { Color = Colors.White, Offset = 0.5 });
            _brush.GradientStops.Add(new GradientStop() { Color = Colors.Black, Offset = 1.0 });
        }
        #endregion

        public override Color Color
        {
            get
            {
                return _brush.GradientStops[0].Color;
            }
            set
            {
                _brush.GradientStops[0].Color = value;
                _r = value.R;
                _g = value.G;
                _b = value.B;

                _srb = (uint)(_r << 16 | _b);
                _sg = (uint)_g;
            }
        }

        public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
        {
            // With an angle of π/2, cosine is about 0 and sine is 1, so (x1, y1) becomes (-dy, dx)
            // halved. For example, dx=10 and dy=0 give an offset of about (0, 5).
            var angle = (float)(Math.PI / 2.0f);

            var s = (float)(Math.Cos(angle));
            var t = (float)(Math.Sin(angle));

            float x1 = s * dx - t * dy;
            float y1 = t * dx + s * dy;

            x1 /= 2.0f;
            y1 /= 2.0f;

            if (_mode == BrushMode.Rainbow)
            {
                int r, g, b;
                // Atan2 returns radians, and 57.29578 converts them to degrees. For example, dx=0
                // and dy=5 give a hue of 90.
                ColorHelper.HueToColor((float)(Math.Atan2(dy, dx) * 57.29578f), out r, out g, out b);
                _r = r;
                _g = g;
                _b = b;

                _srb = (uint)(_r << 16 | _b);
                _sg = (uint)_g;
            }

            var pixels = _surface.Pixels;
            int width = _surface.Width;
            int height = _surface.Height;

            // Draws the edges in order: the previous end across, the offset side forward, the
            // current end across, and the opposite side back. Each edge has alpha 255, and
            // coordinates are truncated to short.
            DrawingHelper.AALine(pixels, width, height, (short)(_prevX - x1), (short)(_prevY - y1), (short)(_prevX + x1), (short)(_prevY + y1), 255, _srb, _sg);
            DrawingHelper.AALine(pixels, width, height, (short)(_prevX + x1), (short)(_prevY + y1), (short)(x + x1), (short)(y + y1), 255, _srb, _sg);
            DrawingHelper.AALine(pixels, width, height, (short)(x + x1), (short)(y + y1), (short)(x - x1), (short)(y - y1), 255, _srb, _sg);
            DrawingHelper.AALine(pixels, width, height, (short)(x - x1), (short)(y - y1), (short)(_prevX - x1), (short)(_prevY - y1), 255, _srb, _sg);
        }

        #region Interface implementations

        public BrushMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        /// <summary>
        /// Only Rainbow and Solid are reported as supported. The Mode setter stores any value
        /// without checking.
        /// </summary>
        public bool IsSupported(BrushMode mode)
        {
            return mode == BrushMode.Rainbow || mode == BrushMode.Solid;
        }
        #endregion
    }
}
