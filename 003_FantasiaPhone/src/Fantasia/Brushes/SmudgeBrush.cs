/*
 * Smudges the image by passing the brush face and a size-by-size int buffer to the image's smudge
 * drawing call on each stroke segment. The buffer is cleared at every StartStroke, so a stroke
 * never starts with data left by the previous one. Size, hardness, angle, opacity and face type
 * drop the face, and spacing and jitter update it in place. CreateBrushIfNeeded rebuilds the face
 * and reallocates the buffer together, so their sizes always match.
 */
namespace Fantasia.Brushes
{
    using System;
    using System.Windows.Media;
    using FantasiaPhone;
    using Fantasia.Imaging.Silverlight;
    using Fantasia.Imaging.Silverlight.Utilities;

    public class SmudgeBrush : ProceduralBrush, ISizeBrush, IHardnessBrush, IFaceTypeBrush, IJitterBrush, IOpacityBrush
    {
        private PaintBrushFace _brushFace;
        /// <summary>
        /// One int per face pixel, sized size × size when the face is built; the same buffer serves
        /// every segment of a stroke.
        /// </summary>
        private int[] _faceData;
        private BrushSettings _settings;
        private float _jitter;
        private float _angle;
        private int _savedPixelCountSoFar;

        private int _size = 30;
        private float _hardness = 0.67f;
        private float _spacing = 0.02f;
        private byte _opacity = 200;
        private BrushFaceType _faceType = BrushFaceType.Bitmap;
        private double _lastOneOverZoom = 1;

        public SmudgeBrush()
        {
            SupportsReset = false;
            MaximumStrokeLengthSquared = int.MaxValue;
            FillColor = 0;
            FillPreviewRightPartHighContrastColor = true;
        }

        public override Color Color
        {
            get;
            set;
        }

        public BrushSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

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
            _brushFace = null;
        }

        /// <summary>
        /// Same sequence as the exposure brush: the face gets its full count, the base class
        /// previews in the current color, and the face is dropped.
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
                _image.SetDirectPaintingMode();
                int size = (int)(_lastOneOverZoom * _size);
                if (size < 1)
                    size = 1;
                if (size > FantasiaPhone.Globals.MAX_BRUSH_SIZE)
                    size = FantasiaPhone.Globals.MAX_BRUSH_SIZE;
                // Zoom can shrink the face but never enlarge it past _size: with _size 30, a
                // factor of 2 computes 60 and is cut back to 30, while 0.5 gives 15.
                if (size > _size)
                    size = _size;

                _brushFace = BrushStore.CreateNewBrush(
                    _faceType,
                    size, size, 
                    false, Colors.White,
                    _opacity, 
                    (byte)(255 * _hardness), 
                    _spacing, 
                    _jitter,
                    _angle);

                // Reallocated with every new face, so the buffer is never smaller or larger than
                // the face it goes with.
                _faceData = new int[size * size];
                Array.Clear(_faceData, 0, _faceData.Length);
            }
        }

        public override void StartStroke(float x, float y)
        {
            base.StartStroke(x, y);
            // Building first guarantees the buffer exists, and clearing it on every start empties
            // it even when the face is reused from the previous stroke.
            CreateBrushIfNeeded();
            Array.Clear(_faceData, 0, _faceData.Length);
        }

        public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
        {
            CreateBrushIfNeeded();
            // Runs from the base class's previous point to the new one, passing the same _faceData
            // buffer to every segment of the stroke.
            _image.DrawBrushSmudge((int)_prevX, (int)_prevY, (int)x, (int)y, _brushFace, _faceData);
        }

        public override void EndStroke(float x, float y)
        {
            base.EndStroke(x, y);
            CreateBrushIfNeeded();
            // A zero-length segment applies one last dab at the end point after the base class has
            // ended the stroke.
            _image.DrawBrushSmudge((int)x, (int)y, (int)x, (int)y, _brushFace, _faceData);
            _brushFace.PixelCountSoFar = _brushFace.PixelCountToDrawOn;
        }
    }
}
