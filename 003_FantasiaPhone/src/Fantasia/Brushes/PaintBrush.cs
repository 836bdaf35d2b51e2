/*
 * A painting brush that draws a cached brush face between the previous and current stroke points,
 * using the routine chosen by DrawMode. The face is built lazily by CreateBrushIfNeeded from size,
 * hardness, opacity, angle, spacing, jitter and face type. Setters that change its shape, plus
 * SetImage, Preview and zoom changes, drop the face so the next Stroke or EndStroke rebuilds it.
 * Spacing and jitter are pushed into the live face instead. A colour change only sets a flag, so
 * the existing face is recoloured and the image's painting mode is set again. EndStroke stamps one
 * last spot at the end point and sets the face's pixel count to its target.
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
    public class PaintBrush : ProceduralBrush, IColorBrush, IOpacityBrush, ISizeBrush,  IHardnessBrush, ISpacingBrush, IJitterBrush, IFaceTypeBrush
    {
        #region Constants
        /// <summary>
        /// Number of entries in the HDR gradient map held in _colorMap.
        /// </summary>
        private const int COLOR_MAP_SIZE = 256;
        #endregion


        //
        // Private data
        //
        #region Private Data
        private PaintBrushFace _brushFace = null;

        /// <summary>
        /// Requested diameter in pixels. The Size setter truncates, so 12.7 is stored as 12. The
        /// face actually built may be smaller after zoom scaling.
        /// </summary>
        private int _size = 30;
        /// <summary>
        /// Starts as the global current colour read when the brush is constructed.
        /// </summary>
        private Color _brushColor = FantasiaPhone.Globals.CurrentColor.Color;
        /// <summary>
        /// Selects which image drawing routine Stroke and EndStroke call. It also decides whether
        /// CreateBrushIfNeeded sets direct or opacity mask painting.
        /// </summary>
        public DrawMode DrawMode = DrawMode.OpacityAdd;

        private FantasiaPhone.BrushSettings _settings;
        /// <summary>
        /// Converted to a byte as 255 * hardness when the face is built, so 0.5 becomes 127.
        /// </summary>
        private float _hardness;
        private float _spacing = 0.2f;
        private float _jitter = 0.2f;
        private float _angle = 0.0f;
        /// <summary>
        /// Passed to BrushStore.CreateNewBrush, so changing it requires a rebuilt face.
        /// </summary>
        private byte _opacity = 30;

        /// <summary>
        /// While true, the next CreateBrushIfNeeded recolours the face and re-applies the painting
        /// mode without rebuilding the face.
        /// </summary>
        private bool _colorInvalidated = true;
        private BrushFaceType _faceType = BrushFaceType.Bitmap;

        private int _savedPixelCountSoFar;

        /// <summary>
        /// Allocated and filled only in Hdr mode. It stays null otherwise, and that null is what
        /// the painting mode and Preview receive.
        /// </summary>
        int[] _colorMap = null;

        /// <summary>
        /// Multiplies _size to get the pixel size of the face that is built. Compared in
        /// SignalZoomChanged to detect a real change.
        /// </summary>
        double _lastOneOverZoom = 1.0;
        #endregion



        //
        // Properties
        //
        #region Properties

        #region Interface

        public BrushSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        /// <summary>
        /// Hardness is baked into the face, so setting it discards the cached face.
        /// </summary>
        public float Hardness
        {
            set
            {
                _hardness = value;
                _brushFace = null;
            }
            get { return _hardness; }
        }

        /// <summary>
        /// Spacing is copied into the live face, so the face is not rebuilt.
        /// </summary>
        public float Spacing
        {
            get { return _spacing; }
            set 
            { 
                _spacing = value;
                if (_brushFace != null)
                {
                    _brushFace.Spacing = _spacing;
                }
            }
        }

        public float Jitter
        {
            get { return _jitter; }
            set 
            { 
                _jitter = value;
                if (_brushFace != null)
                {
                    _brushFace.Jitter = _jitter;
                }
            }
        }

        /// <summary>
        /// The angle is baked into the face at creation, so setting it forces a rebuild.
        /// </summary>
        public float Angle
        {
            get { return _angle; }
            set 
            { 
                _angle = value;
                _brushFace = null;
            }
        }

        public byte Opacity
        {
            set
            {
                _opacity = value;
                _brushFace = null;
            }
            get
            {
                return _opacity;
            }
        }

        /// <summary>
        /// The setter only flags the colour. The face picks it up on the next CreateBrushIfNeeded,
        /// not immediately.
        /// </summary>
        public override Color Color
        {
            get
            {                
                return _brushColor;
            }
            set
            {                
                _brushColor = value;
                _colorInvalidated = true;
            }
        }

        /// <summary>
        /// The diameter in pixels
        /// </summary>
        public float Size
        {
            set
            {
                _size = (int)value;
                _brushFace = null;
            }
            get
            {                
                return _size;
            }
        }

        public BrushFaceType FaceType
        {
            set
            {
                // Assigning the same type keeps the cached face instead of rebuilding it.
                if (_faceType == value)
                {
                    return;
                }                

                _faceType = value;
                _brushFace = null;
            }
            get
            {
                return _faceType;
            }
        }

        #endregion
        #endregion

        //
        // Construction
        //
        #region Construction
        public PaintBrush()
        {
            this.SupportsReset = false;
            this.MaximumStrokeLengthSquared = Int32.MaxValue;
        }
        #endregion



        //
        // Public methods
        //
        #region Public Methods

        public override void SetImage(ImageData image)
        {
            base.SetImage(image);
            // The face and painting mode were set up for the old image, so they are rebuilt on the
            // next stroke.
            _brushFace = null;
        }

        /// <summary>
        /// If a face exists, its pixel count is first pushed to its target value before drawing the
        /// preview. The face is then discarded so the next real stroke builds a new one.
        /// </summary>
        public override void Preview(SilverlightBitmap bitmap)
        {
            if (_brushFace != null)
            {
                _savedPixelCountSoFar = _brushFace.PixelCountSoFar;
                _brushFace.PixelCountSoFar = _brushFace.PixelCountToDrawOn;
            }
            else
            {
                _savedPixelCountSoFar = 0;
            }

            // Passes the global current colour and _colorMap, which is null unless Hdr mode has
            // built it.
            this.Preview(bitmap, true, null, ColorHelper.IntFromColor(FantasiaPhone.Globals.CurrentColor.Color), _colorMap);

            _brushFace = null;
        }


        public override void StartStroke(float x, float y)
        {
            base.StartStroke(x, y);
        }


        /// <summary>
        /// Reenable point spacing because of zoom change
        /// </summary>
        public override void SignalZoomChanged(double newOneOverZoom)
        {
            // An identical zoom value keeps the face. Any other value forces a rebuild at the new
            // scale.
            if (_lastOneOverZoom == newOneOverZoom)
            {
                return;
            }

            _lastOneOverZoom = newOneOverZoom;

            _brushFace = null;            
        }
        #endregion


        /// <summary>
        /// Has two paths. With no face, it builds the HDR map, sets the painting mode and creates
        /// and colours a new face. With a face whose colour is flagged, it runs the same map and
        /// painting-mode steps and only recolours. Otherwise it does nothing.
        /// </summary>
        private void CreateBrushIfNeeded()
        {
            if (_brushFace == null)
            {
                if (this.DrawMode == DrawMode.Hdr)
                {
                    if (_colorMap == null)
                    {
                        _colorMap = new int[COLOR_MAP_SIZE];
                    }

                    float h, s, v;

                    var hdrColor = FantasiaPhone.Globals.CurrentColor.Color;

                    ColorHelper.ConvertRgbToHsv(hdrColor.R / 255.0f, hdrColor.G / 255.0f, hdrColor.B / 255.0f, out h, out s, out v);

                    // Brightness is scaled by 1.8 (0.5 + 0.6 + 0.7) and clamped. For example, 0.4
                    // becomes 0.72, and 0.6 becomes 1.08, which is clamped to 1.0.
                    v *= 0.5f + 0.6f + 0.7f;

                    if (v > 1.0f)
                    {
                        v = 1.0f;
                    }

                    // Shifts the hue by 40 degrees and wraps it. For example, 350 becomes 390,
                    // which wraps to 30.
                    h += 40.0f;
                    if (h > 360.0f)
                    {
                        h -= 360;
                    }

                    var hdrColor2 = ColorHelper.ConvertHsvToRgb(h, s, v);                    

                    // Fills the 256-entry map with a gradient from the current colour to the
                    // brighter, hue-shifted colour.
                    GenericHelper.SetGradientMap(ColorHelper.IntFromColor(hdrColor), ColorHelper.IntFromColor(hdrColor2), _colorMap);
                }

                // Apply color on opacity layer
                if (this.DrawMode == DrawMode.RoundDown || this.DrawMode == DrawMode.Highlight || this.DrawMode == DrawMode.Light)
                {
                    // RoundDown, Highlight and Light paint directly. Every other mode paints
                    // through the opacity mask using the current colour and _colorMap.
                    _image.SetDirectPaintingMode();
                }

                else
                {
                    // Every mode other than the three direct ones paints through the opacity mask.
                    // RecalcBrush is handed over as a callback that receives an ImageData.
                    _image.SetOpacityMaskPaintingMode(null, ColorHelper.IntFromColor(FantasiaPhone.Globals.CurrentColor.Color), _colorMap, RecalcBrush, true);
                }

                // Size clipping to current zoom. You will get decent quality even if really zoomed in, and you don't
                //  have to have massive undo/redo lists.
                int size = (int)(_lastOneOverZoom * _size);

                if (size < 1)
                {
                    size = 1;
                }
                if (size > Globals.MAX_BRUSH_SIZE)
                {
                    size = Globals.MAX_BRUSH_SIZE;
                }
                if (size > _size)
                {
                    size = _size;
                }

                // Takes the global current colour as its initial colour. The ChangeColor call
                // below then sets the colour actually used.
                _brushFace = BrushStore.CreateNewBrush(_faceType, size, size, false,
                    FantasiaPhone.Globals.CurrentColor.Color, _opacity, (byte)(255 * _hardness),
                    _spacing, _jitter, _angle);
                
                if (this.DrawMode == DrawMode.Hdr)
                {
                    // In Hdr the face itself is white; colour comes from _colorMap, which was
                    // handed to the painting mode above.
                    _brushFace.ChangeColor(Colors.White);
                }
                else
                {
                    _brushFace.ChangeColor(_brushColor);
                }

                // A freshly built face already carries the current colour, so the pending flag is
                // cleared.
                _colorInvalidated = false;
            }
            else
            {
                // Same steps as the rebuild path, but the existing face keeps its size and shape
                // and is only recoloured.
                if (_colorInvalidated)
                {
                    // HDR colormap
                    if (this.DrawMode == DrawMode.Hdr)
                    {
                        if (_colorMap == null)
                        {
                            _colorMap = new int[COLOR_MAP_SIZE];
                        }

                        float h, s, v;

                        var hdrColor = FantasiaPhone.Globals.CurrentColor.Color;

                        ColorHelper.ConvertRgbToHsv(hdrColor.R / 255.0f, hdrColor.G / 255.0f, hdrColor.B / 255.0f, out h, out s, out v);

                        v *= 0.5f + 0.6f + 0.7f;

                        if (v > 1.0f)
                        {
                            v = 1.0f;
                        }

                        // Shifts the hue 40 degrees, as a freshly built face does.
                        h += 40.0f;
                        if (h > 360.0f)
                        {
                            h -= 360;
                        }

                        var hdrColor2 = ColorHelper.ConvertHsvToRgb(h, s, v);

                        GenericHelper.SetGradientMap(ColorHelper.IntFromColor(hdrColor), ColorHelper.IntFromColor(hdrColor2), _colorMap);
                    }

                    // Apply color on opacity layer
                    if (this.DrawMode == DrawMode.RoundDown || this.DrawMode == DrawMode.Highlight || this.DrawMode == DrawMode.Light)
                    {
                        _image.SetDirectPaintingMode();
                    }

                    else
                    {
                        _image.SetOpacityMaskPaintingMode(null, ColorHelper.IntFromColor(FantasiaPhone.Globals.CurrentColor.Color), _colorMap, RecalcBrush, true);
                    }

                    if (this.DrawMode == DrawMode.Hdr)
                    {
                        _brushFace.ChangeColor(Colors.White);
                    }
                    else
                    {
                        _brushFace.ChangeColor(_brushColor);
                    }
                    _colorInvalidated = false;
                }
            }
        }


        /// <summary>
        /// Callback passed to SetOpacityMaskPaintingMode. SetImage rebinds _image and drops the
        /// face. Opacity mask mode is then set on the new image, passing this method again so later
        /// calls repeat the cycle.
        /// </summary>
        private void RecalcBrush(ImageData image)
        {
            this.SetImage(image);

            _image.SetOpacityMaskPaintingMode(null, ColorHelper.IntFromColor(FantasiaPhone.Globals.CurrentColor.Color), _colorMap, RecalcBrush, true);
        }



        /// <summary>
        /// Ensures a face exists, then draws from the previous point to (x, y), with both truncated
        /// to ints. Hdr uses the same additive opacity routine as OpacityAdd. An unlisted mode
        /// draws nothing.
        /// </summary>
        public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
        {
            CreateBrushIfNeeded();

            switch (this.DrawMode)
            {
                case DrawMode.OpacityAdd:
                    _image.DrawBrushOnOpacityLayerAddNoInvalidate((int)_prevX, (int)_prevY, (int)x, (int)y, _brushFace);
                    break;

                case DrawMode.OpacityBlendUp:
                    _image.DrawBrushOnOpacityLayerBlendUpNoInvalidateCopyOpaque((int)_prevX, (int)_prevY, (int)x, (int)y, _brushFace);                    
                    break;

                case DrawMode.RoundDown:
                    _image.DrawBrushRoundDownNoInvalidate((int)_prevX, (int)_prevY, (int)x, (int)y, _brushFace);
                    break;

                case DrawMode.Highlight:
                    _image.DrawBrushHighlightNoInvalidate((int)_prevX, (int)_prevY, (int)x, (int)y, _brushFace);                    
                    break;

                case DrawMode.Light:
                    _image.DrawBrushLightNoInvalidate((int)_prevX, (int)_prevY, (int)x, (int)y, _brushFace);
                    break;

                case DrawMode.Hdr:
                    _image.DrawBrushOnOpacityLayerAddNoInvalidate((int)_prevX, (int)_prevY, (int)x, (int)y, _brushFace);                    
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The base EndStroke runs first. The face is created if needed, because a stroke may end
        /// without any Stroke call.
        /// </summary>
        public override void EndStroke(float x, float y)
        {
            base.EndStroke(x, y);

            CreateBrushIfNeeded();

            // An at-the-end additional spot is drawn to draw at locations where the stroke actually ended so
            //  that when stroking without lifting there is continuity.
            switch (this.DrawMode)
            {
                case DrawMode.OpacityAdd:
                    _image.DrawBrushOnOpacityLayerAddNoInvalidate((int)x, (int)y, (int)x, (int)y, _brushFace);
                    break;

                case DrawMode.OpacityBlendUp:
                    _image.DrawBrushOnOpacityLayerBlendUpNoInvalidateCopyOpaque((int)x, (int)y, (int)x, (int)y, _brushFace);
                    break;

                case DrawMode.RoundDown:
                    _image.DrawBrushRoundDownNoInvalidate((int)x, (int)y, (int)x, (int)y, _brushFace);
                    break;

                case DrawMode.Highlight:
                    _image.DrawBrushHighlightNoInvalidate((int)x, (int)y, (int)x, (int)y, _brushFace);
                    break;

                case DrawMode.Light:
                    _image.DrawBrushLightNoInvalidate((int)x, (int)y, (int)x, (int)y, _brushFace);
                    break;

                case DrawMode.Hdr:
                    _image.DrawBrushOnOpacityLayerAddNoInvalidate((int)x, (int)y, (int)x, (int)y, _brushFace);
                    break;
            }

            // After the final spot, the face's pixel count is set to its target, just as Preview
            // does.
            _brushFace.PixelCountSoFar = _brushFace.PixelCountToDrawOn;
        }
    }
}
