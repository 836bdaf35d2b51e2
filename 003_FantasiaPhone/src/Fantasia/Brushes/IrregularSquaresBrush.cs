/*
 * Draws each stroke segment as the outline of a four-sided shape around the path. The movement
 * vector (dx, dy) is rotated by a random angle near 90 degrees and halved, and the previous and
 * current points plus and minus that offset become the corners. The four edges are drawn with
 * DrawingHelper.AALine at opacity 255 in the packed colour. In Rainbow mode that colour is
 * replaced on each segment by a hue taken from the stroke direction.
 */
using System;
using System.Windows.Media;
using Fantasia.Imaging.Silverlight.Utilities;

namespace Fantasia.Brushes
{
    public class IrregularSquaresBrush : ProceduralBrush, IColorBrush, IModeBrush
    {
        #region Private Fields

        private int _r;
        private int _g;
        private int _b;
        private uint _srb;
        private uint _sg;

        private LinearGradientBrush _brush = new LinearGradientBrush();
        private Random _random = new Random();
        private BrushMode _mode;

        #endregion

        #region Constructors

        public IrregularSquaresBrush()
        {
            SupportsReset = false;
            PreviewStrokesData = SquaresStrokes;
            MaximumStrokeLengthSquared = 30 * 30;

            _brush.GradientStops.Add(new GradientStop() { Color = Colors.Black, Offset = 0 });
            _brush.GradientStops.Add(new GradientStop() { Color = Colors.White, Offset = 0.5 });
            _brush.GradientStops.Add(new GradientStop() { Color = Colors.Black, Offset = 1 });
        }

        #endregion

        #region Overrides

        public override Color Color
        {
            get
            {
                // The setter keeps the colour in the gradient's first stop, so it is read back here.
                return _brush.GradientStops[0].Color;
            }
            set
            {
                // The colour is kept in the gradient's first stop, which the getter reads back,
                // and is also packed for AALine.
                _brush.GradientStops[0].Color = value;
                _r = value.R;
                _g = value.G;
                _b = value.B;
                _srb = (uint)((_r << 16) | _b);
                _sg = (uint)_g;
            }
        }

        public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
        {
            // The denominator lies in [1.5, 2.5), so the angle runs from just over 72 degrees up
            // to 120 degrees. Example: dx=10, dy=0 at exactly 90 degrees gives dx1=0, dy1=5 after
            // halving, so the corners are prev±(0,5) and current±(0,5), a 10 by 10 square.
            float angle = (float)Math.PI / (2f + ((float)_random.NextDouble() - 0.5f));
            float cosAngle = (float)Math.Cos(angle);
            float sinAngle = (float)Math.Sin(angle);

            float dx1 = cosAngle * dx - sinAngle * dy;
            float dy1 = sinAngle * dx + cosAngle * dy;
            dx1 /= 2;
            dy1 /= 2;

            if (_mode == BrushMode.Rainbow)
            {
                int r, g, b;
                ColorHelper.HueToColor((float)(Math.Atan2(dy, dx) * (180 / (float)Math.PI)), out r, out g, out b);
                _srb = (uint)((r << 16) | b);
                _sg = (uint)g;
            }

            int[] pixels = _surface.Pixels;
            int width = _surface.Width;
            int height = _surface.Height;

            // Edges run from prev-minus to prev-plus, across to current-plus, over to
            // current-minus, and back to prev-minus.
            DrawingHelper.AALine(pixels, width, height, (short)(_prevX - dx1), (short)(_prevY - dy1), (short)(_prevX + dx1), (short)(_prevY + dy1), 255, _srb, _sg);
            DrawingHelper.AALine(pixels, width, height, (short)(_prevX + dx1), (short)(_prevY + dy1), (short)(x + dx1), (short)(y + dy1), 255, _srb, _sg);
            DrawingHelper.AALine(pixels, width, height, (short)(x + dx1), (short)(y + dy1), (short)(x - dx1), (short)(y - dy1), 255, _srb, _sg);
            DrawingHelper.AALine(pixels, width, height, (short)(x - dx1), (short)(y - dy1), (short)(_prevX - dx1), (short)(_prevY - dy1), 255, _srb, _sg);
        }

        #endregion

        #region IModeBrush Members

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
        /// Only Solid and Rainbow; the Mode setter itself accepts any value.
        /// </summary>
        public bool IsSupported(BrushMode mode)
        {
            return mode == BrushMode.Rainbow || mode == BrushMode.Solid;
        }

        #endregion
    }
}
