/*
 * Owns one instance of every procedural brush, and BrushType picks which one is current. Only the
 * current brush receives the image, colour, zoom changes and pointer input; a brush is brought up
 * to date with all of these when it becomes current. Pointer positions are multiplied by the
 * cursor's OneOverZoom to get image coordinates. These coordinates feed StartStroke on press,
 * Stroke on each move and EndStroke on release. Moves longer than the brush's
 * MaximumStrokeLengthSquared are split into several strokes. Selected(cursor) must run before the
 * mouse handlers or UpdateBrushesForScaleChangeIfNeeded, as they all read the cursor.
 */
using System;
using Adorners;
using Fantasia.Brushes;
using FantasiaPhone;


namespace Fantasia.Tools
{
    public class BrushTool : Tool
    {
        #region Globals

        #region Procedural brushes

        /// <summary>
        /// Each brush lives as long as the tool, so its settings and state persist while other
        /// brush types are current.
        /// </summary>
        private readonly HistoryBrush _advancedFurBrush = new HistoryBrush();
        private readonly HistoryBrush _basicFurballBrush = new HistoryBrush();
        private readonly OldPenBrush _oldPenBrush = new OldPenBrush();
        private readonly PaintBrush _paintBrush = new PaintBrush
        {
            Settings = Globals.BrushSettingsPaint
        };
        private readonly PaintBrush _highlightBrush = new PaintBrush
        {
            DrawMode = DrawMode.Highlight,
            Settings = Globals.BrushSettingsHighlight
        };
        private readonly PaintBrush _lightBrush = new PaintBrush
        {
            DrawMode = DrawMode.Light,
            Settings = Globals.BrushSettingsLight
        };
        private readonly PaintBrush _hdrBrush = new PaintBrush
        {
            DrawMode = DrawMode.Hdr,
            Settings = Globals.BrushSettingsHdr,
        };
        private readonly ExposureBrush _dodgeBrush = new ExposureBrush(true);
        private readonly ExposureBrush _burnBrush = new ExposureBrush(false);

        private readonly SmudgeBrush _smudgeBrush = new SmudgeBrush
        {
            Settings = Globals.BrushSettingsSmudge
        };

        private readonly PaintBrush _dirtyPaintBrush = new PaintBrush
        {
            DrawMode = DrawMode.RoundDown,
            Settings = Globals.BrushSettingsDirtyPaint
        };
        private readonly HistoryBrush _sketchBrush = new HistoryBrush();
        private readonly SquaresBrush _squaresBrush = new SquaresBrush();
        private readonly EraserBrush _eraserBrush = new EraserBrush();
        private readonly DarkMakeupBrush _eyeColorDarkMakeupBrush = new DarkMakeupBrush
        {
            Settings = Globals.BrushSettingsDarkMakeup
        };
        private readonly ColorOverlayBrush _makeupBrush = new ColorOverlayBrush
        {
            Settings = Globals.BrushSettingsLightMakeup
        };
        private readonly TintBrush _tintBrush = new TintBrush
        {
            Settings = Globals.BrushSettingsTint
        };
        private readonly IrregularSquaresBrush _twistedSquaresBrush = new IrregularSquaresBrush();

        private readonly FairyLightsBrush _fairyLightsBrush = new FairyLightsBrush();

        /// <summary>
        /// Null only after BrushType is set to NotSet. Update and
        /// UpdateBrushesForScaleChangeIfNeeded allow for that; the image, colour and mouse handlers
        /// expect a brush to be set.
        /// </summary>
        private ProceduralBrush _currentBrush;
        /// <summary>
        /// Time of the press or of the last processed move. Each stroke is given the milliseconds
        /// since then.
        /// </summary>
        private DateTime _lastUpdate;
        /// <summary>
        /// Last stroke point in image coordinates, used as the start of the next move's
        /// interpolation.
        /// </summary>
        private float _oldX;
        private float _oldY;
        /// <summary>
        /// Starts at 1, so the first zoom check only notifies a brush if the zoom factor differs
        /// from 1.
        /// </summary>
        private double _lastOneOverZoom = 1;

        #endregion

        /// <summary>
        /// Static, so every BrushTool instance shares the same cursor size.
        /// </summary>
        private static int _size = 20;

        #region Brush Properties

        /// <summary>
        /// Starting at NotSet keeps the constructor's switch to Sketch from being skipped by the
        /// setter's equality check.
        /// </summary>
        private BrushType _brushType = BrushType.NotSet;

        #endregion

        #endregion

        #region Constructor

        public BrushTool()
        {
            // Runs before the brush type is set, so the sketch brush's defaults are in place when
            // it is selected.
            ResetNonFaceTypeBrushSettings();
            BrushType = BrushType.Sketch;
        }

        #endregion

        #region Properties
        #endregion

        #region Public Methods

        public override void SetImage(ImageData image)
        {
            // Stores the image in _image first, so a brush that becomes current later receives it
            // through BrushType.
            base.SetImage(image);

            // On null, every brush drops its image, not just the current one.
            if (image == null)
            {
                _advancedFurBrush.SetImage(null);
                _basicFurballBrush.SetImage(null);
                _oldPenBrush.SetImage(null);
                _paintBrush.SetImage(null);
                _dirtyPaintBrush.SetImage(null);
                _sketchBrush.SetImage(null);
                _squaresBrush.SetImage(null);
                _eraserBrush.SetImage(null);
                _eyeColorDarkMakeupBrush.SetImage(null);
                _makeupBrush.SetImage(null);
                _tintBrush.SetImage(null);
                _twistedSquaresBrush.SetImage(null);
                _fairyLightsBrush.SetImage(null);
                _highlightBrush.SetImage(null);
                _lightBrush.SetImage(null);
                _hdrBrush.SetImage(null);
                _dodgeBrush.SetImage(null);
                _burnBrush.SetImage(null);
                _smudgeBrush.SetImage(null);
            }

            // Only the current brush gets a new image; others receive it when they become current
            // through BrushType. As there, its source surface is reset first.
            _currentBrush.ResetSourceSurface();
            _currentBrush.SetImage(image);
        }


        /// <summary>
        /// Passes each of the nine brushes that were given a Globals settings object to
        /// Globals.RestoreFaceTypeBrushSettings.
        /// </summary>
        public void RestoreFaceTypeBrushSettings()
        {
            Globals.RestoreFaceTypeBrushSettings(_paintBrush);
            Globals.RestoreFaceTypeBrushSettings(_dirtyPaintBrush);
            Globals.RestoreFaceTypeBrushSettings(_eyeColorDarkMakeupBrush);
            Globals.RestoreFaceTypeBrushSettings(_makeupBrush);
            Globals.RestoreFaceTypeBrushSettings(_tintBrush);
            Globals.RestoreFaceTypeBrushSettings(_highlightBrush);
            Globals.RestoreFaceTypeBrushSettings(_lightBrush);
            Globals.RestoreFaceTypeBrushSettings(_hdrBrush);
            Globals.RestoreFaceTypeBrushSettings(_smudgeBrush);
        }

        public void ResetNonFaceTypeBrushSettings()
        {
            // Fur activation distances scale with Globals.ScaleFactor; the sketch brush's distance
            // of 70 is not scaled.
            _advancedFurBrush.ActivationChance = 0.6f;
            _advancedFurBrush.ActivationDistance = 70 * Globals.ScaleFactor;
            _advancedFurBrush.Opacity = 15;
            _advancedFurBrush.Mode = BrushMode.Highlights;
            _advancedFurBrush.ReachDest = -0.3f;
            _advancedFurBrush.ReachSource = -0.2f;

            _basicFurballBrush.ActivationChance = 0.6f;
            _basicFurballBrush.ActivationDistance = 70 * Globals.ScaleFactor;
            _basicFurballBrush.Opacity = 12;
            _basicFurballBrush.Mode = BrushMode.Solid;
            _basicFurballBrush.ReachDest = -1.8f;
            _basicFurballBrush.ReachSource = -1;
            // 1600 is 40 squared. MouseMove divides a move's squared length by this to pick the
            // number of pieces.
            _basicFurballBrush.MaximumStrokeLengthSquared = 1600;

            _sketchBrush.ActivationChance = 0.9f;
            _sketchBrush.ActivationDistance = 70;
            _sketchBrush.Opacity = 20;
            // This also puts Solid back after a Rainbow selection left the shared sketch brush in
            // Rainbow mode.
            _sketchBrush.Mode = BrushMode.Solid;
            _sketchBrush.ReachDest = 0.3f;
            _sketchBrush.ReachSource = 0.2f;

            
        }


        /// <summary>
        /// Only the current brush is told about a new zoom. Others get _lastOneOverZoom when
        /// BrushType makes them current.
        /// </summary>
        public void UpdateBrushesForScaleChangeIfNeeded()
        {
            var oneOverZoom = _cursor.OneOverZoom;
            if (_lastOneOverZoom == oneOverZoom)
                return;

            _lastOneOverZoom = oneOverZoom;
            if (_currentBrush != null)
                _currentBrush.SignalZoomChanged(oneOverZoom);
        }


        /// <summary>
        /// Links this tool's fairy lights brush to another tool's fairy lights brush; null removes
        /// the link.
        /// </summary>
        public void LinkCustomUiBrushSettings(BrushTool tool)
        {
            if (tool == null)
            {
                _fairyLightsBrush.SetLinkedBrush(null);
                return;
            }

            _fairyLightsBrush.SetLinkedBrush(tool._fairyLightsBrush);
        }


        public ProceduralBrush GetCurrentBrush()
        {
            return _currentBrush;
        }

        #endregion

        #region Properties

        public BrushType BrushType
        {
            get { return _brushType; }
            set
            {
                // Setting the type already in force does nothing, so the current brush is not
                // deselected and reselected.
                if (_brushType == value)
                    return;

                if (_currentBrush != null)
                    _currentBrush.Deselected();
                _brushType = value;

                switch (value)
                {
                    case BrushType.AdvancedFur:
                        _currentBrush = _advancedFurBrush;
                        break;
                    case BrushType.BasicFurball:
                        _currentBrush = _basicFurballBrush;
                        break;
                    case BrushType.OldPen:
                        _currentBrush = _oldPenBrush;
                        break;
                    case BrushType.Eraser:
                        _currentBrush = _eraserBrush;
                        break;
                    case BrushType.Paint:
                        _currentBrush = _paintBrush;
                        break;
                    case BrushType.DirtyPaint:
                        _currentBrush = _dirtyPaintBrush;
                        break;
                    // The stored type becomes Sketch, so a later set to Sketch returns at the
                    // equality check and leaves Rainbow mode on. Setting Rainbow again runs the
                    // switch once more, because Sketch differs from Rainbow.
                    case BrushType.Rainbow: // shares the sketch brush, drawn in rainbow mode
                        _brushType = BrushType.Sketch;
                        _currentBrush = _sketchBrush;
                        _sketchBrush.Mode = BrushMode.Rainbow;
                        break;
                    case BrushType.Sketch:
                        _currentBrush = _sketchBrush;
                        break;
                    case BrushType.Squares:
                        _currentBrush = _squaresBrush;
                        break;
                    case BrushType.TwistedSquares:
                        _currentBrush = _twistedSquaresBrush;
                        break;
                    case BrushType.EyeColorEyeliner:
                        _currentBrush = _eyeColorDarkMakeupBrush;
                        break;
                    case BrushType.Makeup:
                        _currentBrush = _makeupBrush;
                        break;
                    case BrushType.Tint:
                        _currentBrush = _tintBrush;
                        break;
                    case BrushType.FairyLights:
                        _currentBrush = _fairyLightsBrush;
                        break;
                    case BrushType.Highlighter:
                        _currentBrush = _highlightBrush;
                        break;
                    case BrushType.Light:
                        _currentBrush = _lightBrush;
                        break;
                    case BrushType.Hdr:
                        _currentBrush = _hdrBrush;
                        break;
                    case BrushType.Dodge:
                        _currentBrush = _dodgeBrush;
                        break;
                    case BrushType.Burn:
                        _currentBrush = _burnBrush;
                        break;
                    case BrushType.Smudge:
                        _currentBrush = _smudgeBrush;
                        break;
                    // With no brush, the update block below is skipped.
                    case BrushType.NotSet:
                        _currentBrush = null;
                        break;
                    default:
                        throw new ArgumentException("Unknown brush type: " + value);
                }

                // Brings the new brush up to date: fresh source surface, current colour, this
                // tool's image and the last known zoom. Selected is called last, after all of
                // that.
                if (_currentBrush != null)
                {
                    _currentBrush.ResetSourceSurface();
                    _currentBrush.Color = Globals.CurrentColor.Color;
                    _currentBrush.SetImage(_image);
                    if (_lastOneOverZoom > 0)
                        _currentBrush.SignalZoomChanged(_lastOneOverZoom);
                    _currentBrush.Selected();
                    Globals.UpdateNewStrokeButtonState();
                }
            }
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Forwards frame time to the current brush only.
        /// </summary>
        public override void Update(float timeMsec)
        {
            if (_currentBrush != null)
                _currentBrush.Update(timeMsec);
        }

        protected override CursorType CursorWhenSelected { get { return CursorType.Brush; } }



        public override void Selected(ICursor cursor)
        {
            // Runs first so _cursor is set before anything else reads it.
            base.Selected(cursor);
            // Colour and image are sent again to whichever brush is current at selection time.
            _currentBrush.Color = Globals.CurrentColor.Color;
            _currentBrush.SetImage(_image);
        }

        private void UpdateCursorSize()
        {
            _cursor.SetSize(_size, _size);
        }

        public override void MouseEnter(System.Windows.Point posRelativeToFrame, System.Windows.Point posRelativeToImage)
        {
            base.MouseEnter(posRelativeToFrame, posRelativeToImage);
            UpdateCursorSize();
            // If the button is still held when the pointer re-enters, the last point becomes the
            // entry point. The next move then strokes from there instead of from where the pointer
            // left.
            if (_isMouseDown)
            {
                float oneOverZoom = _cursor.OneOverZoom;
                _oldX = (float)posRelativeToImage.X * oneOverZoom;
                _oldY = (float)posRelativeToImage.Y * oneOverZoom;
            }
        }


        public override void MouseLeftButtonDown(System.Windows.Point posRelativeToFrame, System.Windows.Point posRelativeToImage)
        {
            base.MouseLeftButtonDown(posRelativeToFrame, posRelativeToImage);

            // Image coordinates are the image-relative position times OneOverZoom; for example
            // (200, 100) with 0.5 gives (100, 50).
            var oneOverZoom = _cursor.OneOverZoom;
            var x = (float)posRelativeToImage.X * oneOverZoom;
            var y = (float)posRelativeToImage.Y * oneOverZoom;

            _lastUpdate = DateTime.Now;

            // When new-stroke mode is on and the brush supports it, the brush is reset before the
            // stroke starts.
            if (Globals.NewStrokeEnabled && _currentBrush.CanReset)
                _currentBrush.Reset();

            // The start, like each move below, is wrapped in its own batch.
            _currentBrush.BeginStrokesBatch();
            _currentBrush.StartStroke(x, y);
            _currentBrush.EndStrokesBatch();

            Globals.UpdateNewStrokeButtonState();

            _oldX = x;
            _oldY = y;
        }


        public override void MouseMove(System.Windows.Point posRelativeToFrame, System.Windows.Point posRelativeToImage)
        {
            base.MouseMove(posRelativeToFrame, posRelativeToImage);
            // Moves without a press only move the cursor, which the base call has done.
            if (!_isMouseDown)
                return;

            // Work out how long it's been since the press or the last move:
            DateTime now = DateTime.Now;
            float deltaTime = (float)(now - _lastUpdate).TotalMilliseconds;
            // A move in the same millisecond returns without touching the stored time or point.
            // The next move then spans both distances and both intervals.
            if (deltaTime == 0)
                return;
            _lastUpdate = now;

            var oneOverZoom = _cursor.OneOverZoom;
            float newX = (float)posRelativeToImage.X * oneOverZoom;
            float newY = (float)posRelativeToImage.Y * oneOverZoom;

            float deltaX = newX - _oldX;
            float deltaY = newY - _oldY;
            // The squared distance is truncated to an int before dividing. For example, a
            // 100-pixel move with a limit of 1600 gives 10000 / 1600 = 6 pieces of about 16.7
            // pixels each; counts of 0 or 1 draw a single stroke.
            int deltaDist = (int)(deltaX * deltaX + deltaY * deltaY);
            int intermediateCount = (deltaDist / _currentBrush.MaximumStrokeLengthSquared);

            _currentBrush.BeginStrokesBatch();
            if (intermediateCount <= 1)
                _currentBrush.Stroke(newX, newY, deltaTime);
            else
            {
                // Interpolate intermediate strokes:
                float x = deltaX / intermediateCount;
                float y = deltaY / intermediateCount;
                // Each piece gets an equal share of the elapsed time, so the pieces' times add up
                // to deltaTime.
                float t = deltaTime / intermediateCount;
                // Starts at 1 and ends at the count, so the last piece ends at the new point. For
                // example a count of 4 draws the points at 1/4, 2/4, 3/4 and 4/4.
                for (int i = 1; i <= intermediateCount; i++)
                    _currentBrush.Stroke(_oldX + x * i, _oldY + y * i, t);
            }
            _currentBrush.EndStrokesBatch();

            _oldX = newX;
            _oldY = newY;

            // Drawing below 700 in frame coordinates, outside fullscreen, moves the state to
            // MainBarHiddenDrawingOnTop; release switches it back to MainBarShowing.
            if (Globals.FullscreenState != FullscreenState.Fullscreen && posRelativeToFrame.Y > 700)
                Globals.FullscreenState = FullscreenState.MainBarHiddenDrawingOnTop;
        }


        public override void MouseLeftButtonUp(System.Windows.Point posRelativeToFrame, System.Windows.Point posRelativeToImage)
        {
            // A release with no matching press is ignored, and no EndStroke is sent.
            if (!_isMouseDown)
                return;

            base.MouseLeftButtonUp(posRelativeToFrame, posRelativeToImage);

            var oneOverZoom = _cursor.OneOverZoom;
            // Ends the stroke at the release point, converted like the other positions.
            _currentBrush.EndStroke((float)posRelativeToImage.X * oneOverZoom, (float)posRelativeToImage.Y * oneOverZoom);

            if (Globals.FullscreenState == FullscreenState.MainBarHiddenDrawingOnTop)
                Globals.FullscreenState = FullscreenState.MainBarShowing;

            // Invalidation is forced after the stroke ends.
            _currentBrush.ForceInvalidate();
        }


        public override void ColorChanged(System.Windows.Media.Color newColor)
        {
            base.ColorChanged(newColor);
            // Only the current brush takes the new colour; another brush picks up
            // Globals.CurrentColor when it becomes current.
            _currentBrush.Color = newColor;
        }

        #endregion
    }
}
