/*
 * Dodges or burns the image by handing a brush face and a 256-entry lookup curve to the image's
 * color-map drawing call on each stroke segment. Setters either mark the curve stale or drop the
 * face, and CreateBrushIfNeeded, called by Stroke and EndStroke, rebuilds whichever is missing.
 * The face size follows the last factor passed to SignalZoomChanged. Preview and SetImage discard
 * the face, so the next stroke starts from a fresh one.
 */
namespace Fantasia.Brushes
{
    using System;
    using System.Windows.Media;
    using Fantasia.Imaging.Silverlight;
    using Fantasia.Imaging.Silverlight.Utilities;

    /// <summary>
    /// Picks which part of the tonal range the curve in CreateBrushIfNeeded changes most; a value
    /// outside these three makes that method throw.
    /// </summary>
    public enum ColorTone
    {
        Highlights, Midtones, Shadows
    }

    public class ExposureBrush : ProceduralBrush, ISizeBrush, IHardnessBrush, IColorToneBrush, IExposureBrush
    {
        private PaintBrushFace _brushFace;
        private bool _isDodging;
        private bool _exposureCalculated;
        private ColorTone _tone;
        private float _jitter;
        private float _angle;
        private BrushFaceType _faceType;
        private int _savedPixelCountSoFar;

        private int _size = 60;
        /// <summary>
        /// Filled in place rather than reallocated, so the same array is passed to every draw call;
        /// a lookup index is an input value from 0 to 255.
        /// </summary>
        private int[] _exposureMap = new int[256];
        /// <summary>
        /// Default strength 0.2; most curves divide it by three, but the midtone lightening curve
        /// uses it whole.
        /// </summary>
        private float _exposure = 0.2f;
        private float _hardness = 0.4f;
        private float _spacing = 0.15f;
        private byte _opacity = 255;
        private double _lastOneOverZoom = 1;

        public ExposureBrush(bool isDodging)
        {
            _isDodging = isDodging;
            SupportsReset = false;
            MaximumStrokeLengthSquared = int.MaxValue;
            FillColor = 0;
        }

        public override Color Color { get; set; }

        /// <summary>
        /// Exposure and tone only flag the curve and keep the face, because neither is passed to
        /// CreateNewBrush.
        /// </summary>
        public float Exposure
        {
            get
            {
                return _exposure;
            }
            set
            {
                _exposure = value;
                _exposureCalculated = false;
            }
        }

        public ColorTone ColorTone
        {
            get
            {
                return _tone;
            }
            set
            {
                _tone = value;
                _exposureCalculated = false;
            }
        }

        /// <summary>
        /// Hardness, angle, opacity and size are baked into the face, so their setters drop it and
        /// the next stroke rebuilds it.
        /// </summary>
        public float Hardness
        {
            get
            {
                return _hardness;
            }
            set
            {
                _hardness = value;
                _brushFace = null;
            }
        }

        /// <summary>
        /// Spacing and jitter are pushed into a live face, so no rebuild is needed; with no face,
        /// the value is picked up at the next build.
        /// </summary>
        public float Spacing
        {
            get
            {
                return _spacing;
            }
            set
            {
                _spacing = value;
                if (_brushFace != null)
                    _brushFace.Spacing = _spacing;
            }
        }

        public float Jitter
        {
            get
            {
                return _jitter;
            }
            set
            {
                _jitter = value;
                if (_brushFace != null)
                    _brushFace.Jitter = _jitter;
            }
        }

        public float Angle
        {
            get
            {
                return _angle;
            }
            set
            {
                _angle = value;
                _brushFace = null;
            }
        }

        public byte Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                _brushFace = null;
            }
        }

        public float Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = (int)value;
                _brushFace = null;
            }
        }

        public BrushFaceType FaceType
        {
            get
            {
                return _faceType;
            }
            set
            {
                if (_faceType == value)
                    return;
                _faceType = value;
                _brushFace = null;
            }
        }

        public override void SetImage(ImageData image)
        {
            base.SetImage(image);
            // A new image needs a face built against it, and that build also switches the image
            // into direct painting mode.
            _brushFace = null;
        }

        /// <summary>
        /// Sets the current face's count to its full value before the base class draws the preview
        /// in the app's current color, then drops the face so a real stroke does not continue from
        /// preview state.
        /// </summary>
        public override void Preview(SilverlightBitmap bitmap)
        {
            if (_brushFace != null)
            {
                _savedPixelCountSoFar = _brushFace.PixelCountSoFar;
                _brushFace.PixelCountSoFar = _brushFace.PixelCountToDrawOn;
            }
            else
                _savedPixelCountSoFar = 0;
            base.Preview(bitmap, true, null, ColorHelper.IntFromColor(FantasiaPhone.Globals.CurrentColor.Color), null);
            _brushFace = null;
        }

        public override void StartStroke(float x, float y)
        {
            base.StartStroke(x, y);
        }

        public override void SignalZoomChanged(double newOneOverZoom)
        {
            if (_lastOneOverZoom == newOneOverZoom)
                return;
            _lastOneOverZoom = newOneOverZoom;
            _brushFace = null;
        }

        private void CreateBrushIfNeeded()
        {
            if (_brushFace == null)
            {
                // Runs only when a face is built, so after a new image or setting change the image
                // re-enters direct painting mode before drawing.
                _image.SetDirectPaintingMode();
                // Example: _size 60 with a factor of 0.5 gives a 30-pixel face; the result is then
                // held between 1 and MAX_BRUSH_SIZE.
                int size = (int)(_lastOneOverZoom * _size);
                if (size < 1)
                    size = 1;
                if (size > FantasiaPhone.Globals.MAX_BRUSH_SIZE)
                    size = FantasiaPhone.Globals.MAX_BRUSH_SIZE;

                _brushFace = BrushStore.CreateNewBrush(
                    _faceType, 
                    size, size, 
                    false, Colors.White, 
                    _opacity, 
                    (byte)(255 * _hardness), 
                    _spacing, 
                    _jitter, 
                    _angle);
            }
            if (!_exposureCalculated)
            {
                switch (_tone)
                {
                    // Highlights scale every value by 1 ± exposure/3, so bright values move most:
                    // at exposure 0.2, dodging turns 200 into 213 and clips 255 (272 before the
                    // clamp), and burning turns 200 into 186.
                    case ColorTone.Highlights:
                        if (_isDodging)
                        {
                            for (int i = 0; i < 256; i++)
                            {
                                int val = (int)(i * (1 + _exposure / 3));
                                if (val > 255)
                                    val = 255;
                                _exposureMap[i] = val;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < 256; i++)
                            {
                                int val = (int)(i * (1 - _exposure / 3));
                                if (val < 0)
                                    val = 0;
                                _exposureMap[i] = val;
                            }
                        }
                        break;
                    // Midtones use a power curve that keeps 0 and 255 fixed and moves the middle
                    // most: at exposure 0.2, dodging uses power 1/1.2 and maps 128 to 143; burning
                    // uses power 1 + 0.2/3 and maps 128 to 122.
                    case ColorTone.Midtones:
                        if (_isDodging)
                        {
                            double power = 1.0 / (1 + _exposure);
                            for (int i = 0; i < 256; i++)
                            {
                                int val = (int)(Math.Pow(i / 255.0, power) * 255);
                                if (val > 255)
                                    val = 255;
                                _exposureMap[i] = val;
                            }
                        }
                        else
                        {
                            double power = 1 + _exposure / 3;
                            for (int i = 0; i < 256; i++)
                            {
                                int val = (int)(Math.Pow(i / 255.0, power) * 255);
                                if (val < 0)
                                    val = 0;
                                _exposureMap[i] = val;
                            }
                        }
                        break;
                    // Dodging shadows blends each value toward white by exfactor, which raises
                    // dark values most: at exposure 0.2, 51 becomes 64 while 255 stays 255.
                    case ColorTone.Shadows:
                        if (_isDodging)
                        {
                            float exfactor = (_exposure / 3);
                            for (int i = 0; i < 256; i++)
                            {
                                float iFactor = i / 255.0f;
                                int val = (int)((exfactor + iFactor - exfactor * iFactor) * 255);
                                if (val > 255)
                                    val = 255;
                                _exposureMap[i] = val;
                            }
                        }
                        else
                        {
                            // Burning shadows stretches the range so that values up to about
                            // exfactor × 255 (about 17 at exposure 0.2) become 0 while 255 still
                            // maps to 255; 51 becomes 36.
                            float exfactor = (_exposure / 3);
                            float multFactor = 255 / (1 - exfactor);
                            for (int i = 0; i < 256; i++)
                            {
                                float iFactor = i / 255.0f;
                                int val = (int)((iFactor - exfactor) * multFactor);
                                if (val < 0)
                                    val = 0;
                                _exposureMap[i] = val;
                            }
                        }
                        break;
                    default:
                        throw new ArgumentException("Unknown tone: " + _tone);
                }
                // Set only after the table is fully written, so a throw on an unknown tone leaves
                // the curve flagged stale.
                _exposureCalculated = true;
            }
        }

        public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
        {
            CreateBrushIfNeeded();
            // Runs from the previous point kept by the base class to the new point; coordinates
            // are truncated to whole pixels.
            _image.DrawBrushColorMap((int)_prevX, (int)_prevY, (int)x, (int)y, _exposureMap, _brushFace);
        }

        public override void EndStroke(float x, float y)
        {
            base.EndStroke(x, y);
            CreateBrushIfNeeded();
            // A zero-length segment stamps one final dab at the end point after the base class has
            // handled the end of the stroke.
            _image.DrawBrushColorMap((int)x, (int)y, (int)x, (int)y, _exposureMap, _brushFace);
            _brushFace.PixelCountSoFar = _brushFace.PixelCountToDrawOn;
        }
    }
}
