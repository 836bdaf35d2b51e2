/*
 * Draws a thin line for each stroke segment, then draws extra lines toward earlier stroke points
 * that lie near the current position. Recent points are kept in two parallel coordinate lists
 * capped by Memory. The colour is kept packed as _srb (red and blue) and _sg (green) for
 * DrawingHelper.AALine. Mode decides where that colour comes from: the chosen colour, the stroke
 * direction as a hue (Rainbow), or a pixel sampled from a snapshot of the surface (Smear).
 * PreviewStrokes swaps in temporary history and snapshot state and restores the user's afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Utilities;


namespace Fantasia.Brushes
{
    public class HistoryBrush : ProceduralBrush, IColorBrush, IModeBrush, IOpacityBrush
    {
        /// <summary>
        /// Scales the acceptance test in Stroke: a point is used when a random number in [0,1)
        /// exceeds dist / (_activationDistance2 * ActivationChance). With 0.6 and a 70 px distance
        /// the denominator is 2940, so a point 38 px away (dist 1444) passes about half the time,
        /// and any point beyond about 54 px never does.
        /// </summary>
        public float ActivationChance = 0.6f;
        /// <summary>
        /// Negative reach values push the extra line's ends outward. With the current point at x=0
        /// and the old point at x=100, ReachSource -0.2 starts the line at -20 and ReachDest -0.3
        /// ends it at 130.
        /// </summary>
        public float ReachSource = -0.2f;
        public float ReachDest = -0.3f;

        #region Private Fields

        private Brush _stroke;
        private BrushMode _mode;
        private int _r;
        private int _g;
        private int _b;
        // Combination of the R and B values -- in this class, it makes sense to
        // always use RB values instead of RGB values, so we can save a few bit
        // operations here and there.
        private uint _srb;
        /// <summary>
        /// Green channel of the packed colour, kept apart from _srb.
        /// </summary>
        private uint _sg;
        /// <summary>
        /// _stroke refers to one of these three brushes; Opacity sets the alpha of the gradient's
        /// first stop when _stroke is _brush, and of _solidBrush otherwise.
        /// </summary>
        private LinearGradientBrush _brush = new LinearGradientBrush();
        private SolidColorBrush _solidBrush = new SolidColorBrush { Color = new Color { A = 15 } };
        private SolidColorBrush _rainbowBrush = new SolidColorBrush();
        private Color _color;
        /// <summary>
        /// Parallel lists: index i of each forms one recorded point.
        /// </summary>
        private List<int> _pointsX = new List<int>(1000);
        private List<int> _pointsY = new List<int>(1000);
        /// <summary>
        /// Maximum number of points kept; zero or a negative value leaves the history unbounded.
        /// </summary>
        private int _memory = 200;
        /// <summary>
        /// Surface snapshot for Smear mode, cloned on the first Smear stroke that finds it null;
        /// several paths reset it to null to force a new clone.
        /// </summary>
        private SilverlightBitmap _origSurface;
        /// <summary>
        /// Opacity passed to every AALine call.
        /// </summary>
        private byte _opacity = 10;
        public float[,] SolidPreviewStrokes = RainbowStrokes;
        /// <summary>
        /// Squared so Stroke can compare squared distances without a square root.
        /// </summary>
        private float _activationDistance2 = 70 * 70;
        private float _activationDistance = 70;
        Point _tempPoint1 = new Point();
        Point _tempPoint2 = new Point();
        Rect rect = Rect.Empty;
        Random _random = new Random();

        #endregion Private Fields

        #region Constructors

        public HistoryBrush()
        {
            // Replaced by PreviewStrokes before each preview.
            PreviewStrokesData = FurballStrokes;
            _stroke = _solidBrush;
            _brush.GradientStops.Add(new GradientStop { Color = new Color { A = 15 }, Offset = 0 });
            _brush.GradientStops.Add(new GradientStop { Color = new Color { A = 0, R = 255, G = 255, B = 255 }, Offset = 1 });
        }

        #endregion Constructors

        #region IColorBrush Members

        /// <summary>
        /// Packs the colour: R=0x12, B=0x34 gives _srb = 0x00120034 and _sg = G. The solid and
        /// gradient brushes are not recoloured here.
        /// </summary>
        public override Color Color
        {
            get { return _color; }
            set
            {
                _r = value.R;
                _g = value.G;
                _b = value.B;
                _srb = (uint)((_r << 16) | _b);
                _sg = (uint)_g;
                _color = value;
            }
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
                if (_mode == value)
                {
                    return;
                }
                _mode = value;

                switch (_mode)
                {
                    case BrushMode.Solid:
                        _stroke = _solidBrush;
                        break;
                    case BrushMode.Highlights:
                        _stroke = _brush;
                        break;
                    case BrushMode.Rainbow:
                        _stroke = _rainbowBrush;
                        break;
                    case BrushMode.Smear:
                        _stroke = _solidBrush;
                        // Dropping the snapshot makes the next Smear stroke clone the current
                        // surface.
                        _origSurface = null;
                        break;
                    default:
                        throw new ArgumentException("Unknown brush mode: " + _mode);
                }

                // Repacking from the stored colour replaces any per-stroke colour written by
                // Rainbow or Smear.
                _srb = (uint)((_r << 16) | _b);
                _sg = (uint)_g;
            }
        }

        public float ActivationDistance
        {
            set
            {
                _activationDistance2 = value * value;
                _activationDistance = value;
            }
        }

        public int Memory
        {
            get
            {
                return _memory;
            }
            set
            {
                _memory = value;
            }
        }

        #endregion

        #region IOpacityBrush Members

        public byte Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                if (_stroke == _brush)
                {
                    var c = _brush.GradientStops[0].Color;
                    _brush.GradientStops[0].Color = Color.FromArgb(value, c.R, c.G, c.B);
                }
                else
                {
                    _solidBrush.Color = new Color { A = value, R = _solidBrush.Color.R, G = _solidBrush.Color.G, B = _solidBrush.Color.B };
                }
            }
        }

        #endregion

        #region Overrides

        public override void ResetSourceSurface()
        {
            // Also clears the Smear snapshot, so the next Smear stroke clones the new source.
            base.ResetSourceSurface();
            _origSurface = null;
        }

        public override void Reset()
        {
            // Also forgets the stroke history, so new lines do not connect to points from before
            // the reset.
            base.Reset();
            _pointsX.Clear();
            _pointsY.Clear();
        }

        /// <summary>
        /// Sets the alpha byte to 0xFF for each pixel in the rectangle, with right and bottom
        /// exclusive; rows are stepped by _image.Width.
        /// </summary>
        private void CompensateForAlpha(Rect rect)
        {
            int[] pixels = _surface.Pixels;
            int left = (int)rect.Left;
            int right = (int)rect.Right;
            int top = (int)rect.Top;
            int bottom = (int)rect.Bottom;
            int width = _image.Width;

            int y = top * width;
            for (int j = top; j < bottom; j++)
            {
                for (int i = left; i < right; i++)
                {
                    pixels[y + i] |= unchecked((int)0xFF000000);
                }
                y += width;
            }
        }

        public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
        {
            _pointsX.Add((int)x);
            _pointsY.Add((int)y);
            // Trims the oldest entries so at most _memory points remain; with memory 200 and 201
            // points, one is removed.
            if (_memory > 0 && _pointsX.Count > _memory)
            {
                _pointsX.RemoveRange(0, _pointsX.Count - _memory);
                _pointsY.RemoveRange(0, _pointsY.Count - _memory);
            }

            if (_mode == BrushMode.Rainbow)
            {
                int r, g, b;
                // Atan2 gives the movement direction in degrees from -180 to 180, which HueToColor
                // turns into this segment's colour.
                ColorHelper.HueToColor((float) (Math.Atan2(dy, dx)*(180/(float)Math.PI)), out r, out g, out b);
                _srb = (uint) ((r << 16) | b);
                _sg = (uint) g;
            }
            else if (_mode == BrushMode.Smear)
            {
                if (_origSurface == null)
                {
                    _origSurface = _surface.CloneDataOnly();
                }
                // Samples the snapshot at the previous point, clamped to its bounds, so positions
                // off the edge still read a valid pixel.
                int px = (int) _prevX;
                int py = (int) _prevY;
                if (px < 0)
                {
                    px = 0;
                }
                else if (px >= _origSurface.Width)
                {
                    px = _origSurface.Width - 1;
                }
                if (py < 0)
                {
                    py = 0;
                }
                else if (py >= _origSurface.Height)
                {
                    py = _origSurface.Height - 1;
                }
                uint pixel = (uint) _origSurface.Pixels[px + (py*_origSurface.Width)];
                // Masks the sample into packed form: 0xFFAABBCC gives _srb 0x00AA00CC and _sg
                // 0xBB.
                _srb = pixel & 0x00FF00FF;
                _sg = (pixel >> 8) & 0x000000FF;
            }

            DrawingHelper.AALine(
                _surface.Pixels, _surface.Width, _surface.Height,
                (short)_prevX, (short)_prevY, (short)x, (short)y,
                _opacity, _srb, _sg);


            // Walks the history from newest to oldest. remainder caps the extra lines: the 200th
            // accepted point returns before drawing, so at most 199 are drawn per call. The newest
            // entry is the point just added, at distance 0.
            int remainder = 200;
            for (int i = _pointsX.Count - 1; i >= 0; i--)
            {
                float deltaY = _pointsY[i] - y;
                float deltaX = _pointsX[i] - x;
                float dist = deltaX * deltaX + deltaY * deltaY;
                if (dist < _activationDistance2 && _random.NextDouble() > dist / (_activationDistance2 * ActivationChance))
                {
                    remainder--;
                    if (remainder <= 0)
                        return;

                    _tempPoint1.X = (x + (deltaX * (ReachSource)));
                    _tempPoint1.Y = (y + (deltaY * (ReachSource)));
                    _tempPoint2.X = (_pointsX[i] - (deltaX * (ReachDest)));
                    _tempPoint2.Y = (_pointsY[i] - (deltaY * (ReachDest)));

                    DrawingHelper.AALine(
                        _surface.Pixels, _surface.Width, _surface.Height,
                        (short)_tempPoint1.X, (short)_tempPoint1.Y, (short)_tempPoint2.X, (short)_tempPoint2.Y,
                        _opacity, _srb, _sg);
                }
            }
        }

        public bool IsSupported(BrushMode mode)
        {
            // Every mode is accepted.
            return true;
        }
        #endregion

        #region ProceduralBrush overrides
        public override void Preview(SilverlightBitmap bitmap)
        {
            // FillColor is 0 in Smear mode and 1 otherwise when the base preview runs.
            switch (_mode)
            {
                case BrushMode.Rainbow:
                    FillColor = 1u;
                    break;
                case BrushMode.Smear:
                    FillColor = 0u;
                    break;
                default:
                    FillColor = 1u;
                    break;
            }

            base.Preview(bitmap);
        }

        protected override void PreviewStrokes()
        {
            // Temporarily store settings and substitute them with settings that are suited for the preview strokes.
            List<int> oldPointsX = _pointsX;
            List<int> oldPointsY = _pointsY;
            SilverlightBitmap oldOrigSurf = _origSurface;

            // Smear samples the preview surface directly instead of cloning it, and the empty
            // lists keep preview lines from connecting to the user's points.
            _origSurface = _surface;
            _pointsX = new List<int>();
            _pointsY = new List<int>();

            switch (_mode)
            {
                case BrushMode.Rainbow:
                    PreviewStrokesData = RainbowStrokes;
                    break;
                case BrushMode.Smear:
                    PreviewStrokesData = SolidPreviewStrokes;
                    break;
                default:
                    PreviewStrokesData = SolidPreviewStrokes;
                    break;
            }

            base.PreviewStrokes();

            _pointsX.Clear();
            _pointsY.Clear();
            // The user's history and snapshot are put back after the preview strokes finish.
            _pointsX = oldPointsX;
            _pointsY = oldPointsY;
            _origSurface = oldOrigSurf;
        }
        #endregion
    }
}
