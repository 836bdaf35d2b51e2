/*
 * Shows a zoomable, pannable image on a canvas and turns touch input into painting-tool calls,
 * color picks and target picks. Multi-touch gestures read from the XNA TouchPanel drive pinch zoom
 * and pan. They update one shared scale and translation that feed a MatrixTransform on the preview
 * image and overlay, the cursor zoom, and the screen-to-image conversions used by picking, the
 * magnifier and the target markers. Single-finger mouse events do one of three things: pan, start
 * a hold timer that enters a picker mode, or forward down/move/up to the current tool. The picker
 * mode decides which panels are visible and how each mouse event is routed, and a pinch cancels
 * any stroke or pick in progress. The host must call ProcessTouchGestures to consume gestures, and
 * must pair InitTrackingResources with ReleaseTrackingResources to get per-frame tool updates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System.Windows.Input;
using System.Windows.Threading;
using Fantasia;
using Fantasia.Tools;
using Fantasia.Imaging;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Utilities;

using Color = System.Windows.Media.Color;

namespace FantasiaPhone
{
    public partial class ImageFrame : System.Windows.Controls.Canvas
	{
        /// <summary>
        /// A snapshot of the zoom and pan fields, so a caller can save the view with
        /// GetTransformState and restore it with SetTransformState.
        /// </summary>
        public class FrameTransformState
        {
            public float Scale;
            /// <summary>
            /// The width of the band around BestFitScale inside which a pinch snaps to exactly
            /// BestFitScale.
            /// </summary>
            public float ScaleActualSnap;
            public float BestFitScale;
            public float TranslationX;
            public float TranslationY;
            /// <summary>
            /// The scale at the start of the current pinch; the pinch ratio is multiplied by it.
            /// </summary>
            public float InitialScale;
        }

        #region Constants

        /// <summary>
        /// MIN_SCALE and MAX_SCALE are always multiplied by Globals.OneOverScaleFactor before they
        /// are compared with _scale.
        /// </summary>
        private const float MIN_SCALE = 0.1f;
        private const float MAX_SCALE = 128f;
        /// <summary>
        /// A fraction of the best-fit scale; for example, a best fit of 0.5 gives a snap band of
        /// 0.5 ± 0.03.
        /// </summary>
        private const float SCALE_SNAP_TOLERANCE = 0.06f;
        /// <summary>
        /// A translation whose absolute value is under 30 frame pixels is snapped to 0 by Fit, Fill
        /// and the pinch code.
        /// </summary>
        private const float TRANSLATE_SNAP = 30f;
        /// <summary>
        /// The frame-pixel position of the top-left corner of the line color picker bitmap, used by
        /// PickColor's hit test.
        /// </summary>
        private const int LINE_PICKER_LEFT = 20;
        private const int LINE_PICKER_TOP = 12;
        /// <summary>
        /// In non-smooth mode the magnifier recenters only when the point comes within this many
        /// image pixels of its window edge.
        /// </summary>
        private const int MARGIN_TO_CENTER = 10;
        private const int MAGNIFIER_MOVE_MARGIN = 0;
        /// <summary>
        /// The magnifier panel's width and height, also used as the region that makes the panel
        /// jump to the other side.
        /// </summary>
        private const int MAGNIFIER_SIZE = 200;
        private const int MAGNIFIER_SIZE_DIV2 = 100;
        /// <summary>
        /// Finger travel, in frame pixels on either axis, at which a pending hold is cancelled.
        /// </summary>
        private const int HoldDelta = 12;
        /// <summary>
        /// Caps tool Update calls at about one per 11.1 ms (1000 / 90).
        /// </summary>
        private const int IDEAL_DESIRED_FPS = 90;
        /// <summary>
        /// Sizes both target arrays; each target takes two doubles.
        /// </summary>
        private const int MAX_TARGET_COUNT = 2;

        #endregion

        #region Constructor and Init

		/// <summary>
		/// Caches the line picker's pixel array and size so PickColor can index it directly, and
		/// builds the one-shot hold timer. The timer's interval is set again before each Start in
		/// frameRoot_MouseLeftButtonDown.
		/// </summary>
		public ImageFrame()
		{
			InitializeComponent();

			imgLinePicker.Source = Globals.Bitmaps.LineColorPicker;
			_linePickerPixels = Globals.Bitmaps.LineColorPicker.Pixels;
			_linePickerWidth = Globals.Bitmaps.LineColorPicker.PixelWidth;
			_linePickerHeight = Globals.Bitmaps.LineColorPicker.PixelHeight;

            // The preview and any overlay share this one MatrixTransform instance, so a single
            // Matrix assignment moves both.
            imgPreview.RenderTransform = _transform;
			pickerColor.Stroke = _brushPicker;

            // The timer acts as a one-shot: its Tick handler stops it before doing anything else.
            _holdTimer = new DispatcherTimer();
            _holdTimer.Interval = ColorPickTime;
            _holdTimer.Tick += new EventHandler(_holdTimer_Tick);
		}

        #endregion

        #region Public Methods

        /// <summary>
        /// Drains every pending gesture. The first gesture other than PinchComplete, when no pinch
        /// is running, records the baseline finger distance, the midpoint and the image point under
        /// the midpoint. Later gestures scale by the ratio of distances against _initialScale and
        /// translate so that this image point follows the moving midpoint. PinchComplete makes the
        /// current scale the baseline for the next pinch. Every gesture type other than
        /// PinchComplete takes the pinch path.
        /// </summary>
        public void ProcessTouchGestures()
        {
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample gs = TouchPanel.ReadGesture();
                // Position2 is the second finger; both are shifted into frame space below.
                Vector2 frameCoord1 = gs.Position;
                Vector2 frameCoord2 = gs.Position2;

                // The gesture coordinates must be translated into the ImageFrame's local coordinate space.
                frameCoord1.X -= Left;
                frameCoord2.X -= Left;
                frameCoord1.Y -= Top;
                frameCoord2.Y -= Top;

                switch (gs.GestureType)
                {
                    case GestureType.PinchComplete:
                        // Makes the next MouseMove re-base _downPos to where the finger is now, so
                        // a one-finger pan after a pinch does not jump by the distance covered
                        // during the pinch.
                        _mustUpdateLastPos = true;
                        // Commits the finished zoom as the baseline, so the next pinch's distance
                        // ratio multiplies it.
                        _initialScale = _scale;
                        _inPinch = false;
                        panelZoom.Visibility = Visibility.Collapsed;
                        if (PinchCompleted != null) PinchCompleted();
                        break;

                    default:
                        // Starting a pinch: this captures the reference values that every later
                        // gesture in the same pinch is measured against.
                        if (!_inPinch)
                        {
                            if (_pickerMode != PickerMode.ColorOnHold)
                                UpdateMagnifier(false, 0, 0);

                            // _distance is the divisor of the ratio computed while the pinch
                            // continues.
                            _dx = frameCoord1.X - frameCoord2.X;
                            _dy = frameCoord1.Y - frameCoord2.Y;
                            _distance = (float)Math.Sqrt(_dx * _dx + _dy * _dy);

                            _centerXScreen = (frameCoord1.X + frameCoord2.X) * 0.5f;
                            _centerYScreen = (frameCoord1.Y + frameCoord2.Y) * 0.5f;

                            // The image coordinate under the starting midpoint; for example,
                            // midpoint 200, translation 40 and initial scale 2 give image x 80.
                            _centerXImageCoord = (_centerXScreen - _translationX) / _initialScale;
                            _centerYImageCoord = (_centerYScreen - _translationY) / _initialScale;
                                                        
                            _inPinch = true;
                            panelZoom.Visibility = Visibility.Visible;

                            // Stop effect preview (if any) from this touch...
                            if (_isMouseDown)
                            {
                                // Tools receive both the screen point and the point minus the
                                // translation; the second is not divided by the scale.
                                _tempPoint2.X = _downPos.X - _translationX;
                                _tempPoint2.Y = _downPos.Y - _translationY;
                                // Ends a stroke only if the tool actually received its down, so a
                                // pinch never leaves a stroke half open and never sends an up
                                // without a down.
                                if (_signaledMouseDown && _currentTool != null && _currentImage != null)
                                {
                                    _currentTool.MouseLeftButtonUp(_downPos, _tempPoint2);

                                    if (ShowBrushOutline)
                                        UpdateBrushOutline(false, _downPos);

                                    if (EndPaint != null)
                                        EndPaint();
                                }
                                _isMouseDown = false;
                            }

                            // A color hold reverts to the color from before the pick; a target
                            // drag restores the saved target locations.
                            if (_pickerMode == PickerMode.ColorOnHold)
                                StopColorPickingAndCancelColor();

                            else if (_pickerMode == PickerMode.TargetActive ||
                                _pickerMode == PickerMode.TargetOnHold)
                                StopTargetPickingAndCancelTarget();

                            if (PinchStarted != null)
                                PinchStarted();
                        }
                        else
                        {
                            // Hides the magnifier while the pinch continues.
                            if (_isMagnifierVisible)
                                UpdateMagnifier(false, 0, 0);

                            float newdx = frameCoord1.X - frameCoord2.X;
                            float newdy = frameCoord1.Y - frameCoord2.Y;
                            float newdistance = (float)Math.Sqrt(newdx * newdx + newdy * newdy);

                            // The scale follows the finger-distance ratio; for example, a start
                            // distance of 100, a current distance of 150 and an initial scale of 2
                            // give 3.
                            _scale = (newdistance * _initialScale) / _distance;

                            // Snaps to OneOverScaleFactor within ±6%. The min/max clamps are
                            // reached only outside that band.
                            if (_scale > Globals.OneOverScaleFactor * 0.94f &&
                                _scale < Globals.OneOverScaleFactor * 1.06f)
                            {
                                _scale = Globals.OneOverScaleFactor;
                            }
                            else if (_scale < MIN_SCALE * Globals.OneOverScaleFactor)
                            {
                                _scale = MIN_SCALE * Globals.OneOverScaleFactor;
                            }
                            else if (_scale > MAX_SCALE * Globals.OneOverScaleFactor)
                            {
                                _scale = MAX_SCALE * Globals.OneOverScaleFactor;
                            }
                            // Runs after the clamps, so the best-fit snap can override them and
                            // wins whenever both snap bands overlap.
                            if (_scale > _bestFitScale - _scaleActualSnap &&
                                    _scale < _bestFitScale + _scaleActualSnap)
                            {
                                _scale = _bestFitScale;
                            }

                            float centerXScreen = (frameCoord1.X + frameCoord2.X) * 0.5f;
                            float centerYScreen = (frameCoord1.Y + frameCoord2.Y) * 0.5f;

                            // The sum reduces to -imageX * scale + current midpoint, which keeps
                            // the anchored image point under the fingers. For example, image x 80,
                            // scale 3 and midpoint 210 give translationX = -240 + 210 = -30.
                            _translationX = ((-_centerXImageCoord) * _scale +
                                _centerXScreen + (centerXScreen - _centerXScreen));

                            _translationY = ((-_centerYImageCoord) * _scale +
                                _centerYScreen + (centerYScreen - _centerYScreen));

                            // If translation is pretty much within limits, snap to limits
                            bool recalcX = false;
                            // Snaps a near-zero X offset only at the exact OneOverScaleFactor
                            // scale or inside the best-fit band. In the best-fit case the scale is
                            // forced and Y is recomputed with it. recalcX records that X is
                            // already settled, so the Y block leaves it alone.
                            if (_translationX > -TRANSLATE_SNAP && 
                                _translationX < TRANSLATE_SNAP)
                            {
                                if (_scale == Globals.OneOverScaleFactor)
                                {
                                    _translationX = 0;
                                    recalcX = true;
                                }
                                else if (_scale > _bestFitScale - _scaleActualSnap && 
                                    _scale < _bestFitScale + _scaleActualSnap)
                                {
                                    _scale = _bestFitScale;
                                    recalcX = true;
                                    _translationX = 0;
                                    _translationY = ((-_centerYImageCoord) * _scale +
                                        _centerYScreen + (centerYScreen - _centerYScreen));
                                }
                            }
                            // Mirrors the X snap. If the scale is forced to best fit here, X is
                            // recomputed with the new scale unless the X block already zeroed it.
                            if (_translationY > -TRANSLATE_SNAP && _translationY < TRANSLATE_SNAP)
                            {
                                if (_scale == Globals.OneOverScaleFactor)
                                {
                                    _translationY = 0;
                                }
                                else if (_scale > _bestFitScale - _scaleActualSnap && 
                                    _scale < _bestFitScale + _scaleActualSnap)
                                {
                                    _scale = _bestFitScale;
                                    if (!recalcX)
                                    {
                                        _translationX = ((-_centerXImageCoord) * _scale +
                                            _centerXScreen + (centerXScreen - _centerXScreen));
                                    }
                                    _translationY = 0;
                                }
                            }

                            // The cursor zoom is kept equal to _scale, because PointToFrame and
                            // the screen/image conversions use _cursor.Zoom.
                            _cursor.Zoom = _scale;
                            _transformMatrix.M11 = _scale;
                            _transformMatrix.M22 = _scale;
                            _transformMatrix.OffsetX = _translationX;
                            _transformMatrix.OffsetY = _translationY;
                            // Matrix is a struct, so the edited copy has to be assigned back for
                            // the transform to change.
                            _transform.Matrix = _transformMatrix;

                            // The target markers sit in screen coordinates, so every zoom change
                            // has to move them.
                            if (_pickerMode == PickerMode.TargetActive ||
                                _pickerMode == PickerMode.TargetOnHold ||
                                _pickerMode == PickerMode.TargetInactive)
                            {
                                UpdateTargetsLocation();
                            }

                            // The percent label and the outline visibility are recomputed the same
                            // way after every scale change.
                            textZoom.Text = (int)(_scale * Globals.ScaleFactorMul100) + "%";
                            ShowBrushOutline = !AlwaysHideBrushOutline && 
                                (Globals.AlwaysShowBrushOutlineInEffects || _scale > 1);

                            // Notify if anyone cares
                            if (ScaleChanged != null)
                                ScaleChanged(_scale);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// These values map image to screen: screen = image * scale + translation.
        /// </summary>
        public void GetTransformValues(out float scale, out float translateX, out float translateY)
        {
            scale = _scale;
            translateX = _translationX;
            translateY = _translationY;
        }

        /// <summary>
        /// The inverse map: image = screen / scale - translation / scale. For example, scale 2 and
        /// translation 40 give 0.5 and -20, and screen 100 maps to 30, which equals (100 - 40) / 2.
        /// </summary>
        public void GetInverseTransformValues(out float scale, out float translateX, out float translateY)
        {
            scale = 1.0f / _scale;
            translateX = -_translationX * scale;
            translateY = -_translationY * scale;
        }

        /// <summary>
        /// Uses _cursor.Zoom, which the zoom-setting methods keep equal to _scale. The cast to int
        /// truncates toward zero.
        /// </summary>
        public void PointToFrame(int x, int y, out int screenX, out int screenY)
        {
            screenX = (int)(x * _cursor.Zoom + _translationX);
            screenY = (int)(y * _cursor.Zoom + _translationY);
        }

        public float GetScale()
        {
            return _scale;
        }

        /// <summary>
        /// The same inverse as GetInverseTransformValues, but as a new CompositeTransform. Later
        /// zoom or pan does not update it.
        /// </summary>
        public System.Windows.Media.CompositeTransform CreateInverseTransform()
        {
            CompositeTransform ct = new CompositeTransform();
            float inverse = 1.0f / _scale;
            ct.ScaleX = inverse;
            ct.ScaleY = inverse;
            ct.TranslateX = -_translationX * inverse;
            ct.TranslateY = -_translationY * inverse;

            return ct;
        }

        /// <summary>
        /// UpdateMagnifier uses _magnifierTop to decide whether the finger is in the magnifier's
        /// vertical band.
        /// </summary>
        public void SetMagnifierControlTop(int top)
        {
            _magnifierTop = top;
            ImageFrame.SetTop(panelMagnifier, top);
        }

        /// <summary>
        /// The zoom panel is placed with a top margin, not with Canvas.Top.
        /// </summary>
        public void SetZoomControlTop(int top)
        {
            panelZoom.Margin = new Thickness(0, top, 0, 0);
        }

        /// <summary>
        /// Picks the larger of the width and height ratios so the image covers the frame. For
        /// example, a 480x800 frame and a 1000x1000 image give 0.48 and 0.8, so 0.8, and
        /// translationX = (480 - 800) / 2 = -160. The result becomes the best-fit snap target and
        /// the next pinch baseline. Without an image this does nothing.
        /// </summary>
        public void Fill()
        {
            if (_currentImage == null)
                return;

            float imageWidth = _currentImage.Width;
            float imageHeight = _currentImage.Height;

            _scale = FrameWidth / imageWidth;
            float zoomB = FrameHeight / imageHeight;

            // Use larger scale
            if (_scale < zoomB)
                _scale = zoomB;

            if (_scale < Globals.OneOverScaleFactor * MIN_SCALE)
                _scale = Globals.OneOverScaleFactor * MIN_SCALE;

            // The snap band scales with the best fit, so the snap feels the same at any zoom
            // level.
            _scaleActualSnap = _scale * SCALE_SNAP_TOLERANCE;
            _bestFitScale = _scale;

            // Centers the image; the offset is negative when the image overflows the frame on that
            // axis.
            _translationX = (FrameWidth - imageWidth * _scale) * 0.5f;
            _translationY = (FrameHeight - imageHeight * _scale) * 0.5f;

            // snap to 0 if within limits
            if (_translationX > -TRANSLATE_SNAP && _translationX < TRANSLATE_SNAP)
                _translationX = 0;
            if (_translationY > -TRANSLATE_SNAP && _translationY < TRANSLATE_SNAP)
                _translationY = 0;

            _cursor.Zoom = _scale;
            _transformMatrix.M11 = _scale;
            _transformMatrix.M22 = _scale;
            _transformMatrix.OffsetX = _translationX;
            _transformMatrix.OffsetY = _translationY;
            _transform.Matrix = _transformMatrix;

            textZoom.Text = (int)(_scale * Globals.ScaleFactorMul100) + "%";
            _initialScale = _scale;
            ShowBrushOutline = !AlwaysHideBrushOutline && 
                (Globals.AlwaysShowBrushOutlineInEffects || _scale > 1);

            // Notify if anyone cares
            if (ScaleChanged != null)
                ScaleChanged(_scale);
        }

        /// <summary>
        /// Returns a fresh object, so later zooming does not change the snapshot.
        /// </summary>
        public FrameTransformState GetTransformState()
        {
            FrameTransformState ret = new FrameTransformState();
            ret.Scale = _scale;
            ret.ScaleActualSnap = _scaleActualSnap;
            ret.BestFitScale = _bestFitScale;
            ret.TranslationX = _translationX;
            ret.TranslationY = _translationY;
            ret.InitialScale = _initialScale;
            return ret;
        }

        /// <summary>
        /// Restores a snapshot and reapplies it to the cursor, the matrix, the label and the
        /// outline flag, then raises ScaleChanged as Fit and Fill do.
        /// </summary>
        public void SetTransformState(FrameTransformState state)
        {
            _scale = state.Scale;
            _scaleActualSnap = state.ScaleActualSnap;
            _bestFitScale = state.BestFitScale;
            _translationX = state.TranslationX;
            _translationY = state.TranslationY;
            _initialScale = state.InitialScale;

            _cursor.Zoom = _scale;
            _transformMatrix.M11 = _scale;
            _transformMatrix.M22 = _scale;
            _transformMatrix.OffsetX = _translationX;
            _transformMatrix.OffsetY = _translationY;
            _transform.Matrix = _transformMatrix;

            textZoom.Text = (int)(_scale * Globals.ScaleFactorMul100) + "%";
            _initialScale = _scale;
            ShowBrushOutline = !AlwaysHideBrushOutline &&
                (Globals.AlwaysShowBrushOutlineInEffects || _scale > 1);

            // Notify if anyone cares
            if (ScaleChanged != null)
                ScaleChanged(_scale);
        }

        /// <summary>
        /// Picks the smaller ratio so the whole image is visible, capped at OneOverScaleFactor when
        /// it would exceed 1.06 times that value. For example, a 480x800 frame and a 1000x2000
        /// image give 0.48 and 0.4, so 0.4. Then translationX = (480 - 400) / 2 = 40 and is kept,
        /// and translationY = 0. _currentImage_ImageChanged calls this when the dimensions change.
        /// </summary>
        public void Fit()
        {
            if (_currentImage == null)
                return;

            float imageWidth = _currentImage.Width;
            float imageHeight = _currentImage.Height;

            _scale = FrameWidth / imageWidth;
            float zoomB = FrameHeight / imageHeight;

            // get smaller scale
            if (_scale > zoomB)
                _scale = zoomB;

            // test if within overly small limits
            if (_scale > Globals.OneOverScaleFactor * 1.06f)
            {
                // Scales between 1.0 and 1.06 times OneOverScaleFactor are left as they are.
                _scale = Globals.OneOverScaleFactor;
            }
            else if (_scale < Globals.OneOverScaleFactor * MIN_SCALE)
            {
                _scale = Globals.OneOverScaleFactor * MIN_SCALE;
            }

            _scaleActualSnap = _scale * SCALE_SNAP_TOLERANCE;
            _bestFitScale = _scale;

            // Centering here runs after the clamp, so a capped small image sits in the middle of
            // the frame.
            _translationX = (FrameWidth - imageWidth * _scale) * 0.5f;
            _translationY = (FrameHeight - imageHeight * _scale) * 0.5f;

            // snap to 0 if within limits
            if (_translationX > -TRANSLATE_SNAP && _translationX < TRANSLATE_SNAP)
                _translationX = 0;
            if (_translationY > -TRANSLATE_SNAP && _translationY < TRANSLATE_SNAP)
                _translationY = 0;

            _cursor.Zoom = _scale;
            _transformMatrix.M11 = _scale;
            _transformMatrix.M22 = _scale;
            _transformMatrix.OffsetX = _translationX;
            _transformMatrix.OffsetY = _translationY;
            _transform.Matrix = _transformMatrix;

            textZoom.Text = (int)(_scale * Globals.ScaleFactorMul100) + "%";
            _initialScale = _scale;
            ShowBrushOutline = !AlwaysHideBrushOutline &&
                (Globals.AlwaysShowBrushOutlineInEffects || _scale > 1);

            // Notify if anyone cares
            if (ScaleChanged != null)
                ScaleChanged(_scale);
        }

        /// <summary>
        /// Stores a normalized location for one target and reports it with false and the target
        /// index. The marker moves only in TargetActive and TargetInactive; in other modes only the
        /// stored value changes. targetIndex must be below MAX_TARGET_COUNT and below the number of
        /// marker children.
        /// </summary>
        public void UpdateTargetNormalized(int targetIndex, double xNorm, double yNorm)
        {
            // Locations are laid out as x0, y0, x1, y1, so target i starts at 2 * i.
            int targetLocIndex = targetIndex << 1;
            _targetsLoc[targetLocIndex] = xNorm;
            _targetsLoc[targetLocIndex + 1] = yNorm;

            // Marker children are indexed the same way as the targets.
            UIElement imgTarget = panelTargetPickRoot.Children[targetIndex];

            switch (_pickerMode)
            {
                case PickerMode.TargetActive:
                case PickerMode.TargetInactive:
                    ImageFrame.SetLeft(imgTarget,
                        xNorm * _currentImage.Width * _cursor.Zoom + _translationX);
                    ImageFrame.SetTop(imgTarget,
                        yNorm * _currentImage.Height * _cursor.Zoom + _translationY);
                    break;
            }

            if (TargetsSelected != null)
                TargetsSelected(false, _currentTargetCount, targetIndex, _targetsLoc);
        }

        /// <summary>
        /// Turns the frame point into normalized image coordinates: subtract the translation,
        /// multiply by OneOverZoom, divide by the image size. It reports the final value with false
        /// and clears the snapshot flag, so the next drag takes a fresh snapshot.
        /// </summary>
        private void PickTargetSignalEnd(int targetIndex, double xFrame, double yFrame)
        {
            int index = targetIndex << 1;
            xFrame -= _translationX;
            yFrame -= _translationY;
            xFrame *= _cursor.OneOverZoom;
            yFrame *= _cursor.OneOverZoom;
            // Normalized values fall outside 0..1 when the finger is off the image; nothing clamps
            // them.
            _targetsLoc[index] = xFrame / _currentImage.Width;
            _targetsLoc[index + 1] = yFrame / _currentImage.Height;

            if (TargetsSelected != null)
                TargetsSelected(false, _currentTargetCount, targetIndex, _targetsLoc);

            _oldTargetValuesValid = false;
        }

        /// <summary>
        /// Moves one target during a drag and reports it with true, where the end and cancel paths
        /// pass false.
        /// </summary>
        private void PickTarget(int targetIndex, double xFrame, double yFrame)
        {
            int index = targetIndex << 1;

            // The first move of a drag saves every active location, so
            // StopTargetPickingAndCancelTarget can restore them all.
            if (!_oldTargetValuesValid)
            {
                Array.Copy(_targetsLoc, _oldTargetsLoc, _currentTargetCount * 2);
                _oldTargetValuesValid = true;
            }

            xFrame -= _translationX;
            yFrame -= _translationY;
            xFrame *= _cursor.OneOverZoom;
            yFrame *= _cursor.OneOverZoom;
            _targetsLoc[index] = xFrame / _currentImage.Width;
            _targetsLoc[index + 1] = yFrame / _currentImage.Height;

            if (TargetsSelected != null)
                TargetsSelected(true, _currentTargetCount, targetIndex, _targetsLoc);
        }

        /// <summary>
        /// First hit-tests the line color strip in frame coordinates. Otherwise it samples the
        /// image pixel under the finger in image coordinates. On the first sample of a hold,
        /// whatever ColorSelecting returns is kept as the color to restore on cancel.
        /// </summary>
        private void PickColor(double xFrame, double yFrame, bool isFirstTime)
        {
            Color c;

            // Test color picker line
            if (yFrame < _linePickerHeight + LINE_PICKER_TOP && yFrame > LINE_PICKER_TOP &&
                xFrame > LINE_PICKER_LEFT && xFrame < LINE_PICKER_LEFT + _linePickerWidth)
            {
                // The bounds tests are strict and the casts truncate; for example, yFrame 13.7
                // reads row 1 of the strip.
                int linePixel = _linePickerPixels[(int)(yFrame - LINE_PICKER_TOP) * _linePickerWidth +
                        (int)(xFrame - LINE_PICKER_LEFT)];
                // Unpacks RGB from the packed int; alpha is forced to 255 and the strip's own
                // alpha byte is ignored.
                c = Color.FromArgb(255, (byte)((linePixel >> 16) & 0xFF),
                    (byte)((linePixel >> 8) & 0xFF), (byte)(linePixel & 0xFF));

                _brushPicker.Color = c;
                if (ColorSelecting != null)
                {
                    if (isFirstTime)
                    {
                        _oldColor = ColorSelecting(this, _brushPicker.Color);
                        _isOldColorValid = true;
                    }
                    else
                        ColorSelecting(this, _brushPicker.Color);
                }
                // A hit on the strip never samples the image.
                return;
            }

            // Test image
            xFrame -= _translationX;
            yFrame -= _translationY;
            xFrame *= _cursor.OneOverZoom;
            yFrame *= _cursor.OneOverZoom;
            // The bounds check below uses the commit surface's width and height, whichever pixel
            // array is read.
            SilverlightBitmap sb = _currentImage.CommitSurface;
            int[] actualPixels;
            // When UseOriginalForColorPicker is set, the original surface is read if the image has
            // one; otherwise the committed pixels are read.
            if (UseOriginalForColorPicker)
            {
                // Try to get original pixels if we're not sampling from ourself
                actualPixels = _currentImage.GetOriginalSurfaceIfAny();
                if (actualPixels == null)
                    actualPixels = sb.Pixels;
            }
            else
            {
                actualPixels = sb.Pixels;
            }

            int xInt = (int)xFrame;
            int yInt = (int)yFrame;
            int premulPixel;
            // Points outside the image get Globals.BackUiColorInt instead of indexing out of
            // range.
            if (xInt >= 0 && xInt < sb.Width && yInt >= 0 && yInt < sb.Height)
            {
                premulPixel = actualPixels[(yInt) * sb.Width + xInt];
            }
            else
            {
                premulPixel = Globals.BackUiColorInt;
            }

            // The current background color and the pixel, cast to uint, go to
            // ColorHelper.BlendPremuls, and its result becomes the picker color.
            _brushPicker.Color = ColorHelper.BlendPremuls(Globals.CurrentBackgroundColor.Color, (uint)premulPixel);

            if (ColorSelecting != null)
            {
                if (isFirstTime)
                {
                    _oldColor = ColorSelecting(this, _brushPicker.Color);
                    _isOldColorValid = true;
                }
                else
                    ColorSelecting(this, _brushPicker.Color);
            }
        }

        /// <summary>
        /// Fires after the finger has stayed within HoldDelta for the timer interval. From None,
        /// color picking takes precedence over target picking. From TargetInactive, the closest
        /// target is grabbed and activated. It does nothing if a pinch started or there is no
        /// image.
        /// </summary>
        private void _holdTimer_Tick(object sender, EventArgs e)
        {
            _holdTimer.Stop();
            _holdTimerEnabled = false;

            // The timer is already stopped above, so a pinch that began during the hold simply
            // drops the hold.
            if (_inPinch)
                return;

            if (_currentImage == null)
                return;

            if (_pickerMode == PickerMode.None)
            {
                if (CanPickColor)
                {
                    // Entering ColorOnHold shows panelPickerRoot; the picker follows the finger in
                    // MouseMove.
                    SetPickerMode(PickerMode.ColorOnHold);

                    // Show color pickers
                    ImageFrame.SetLeft(panelPicker, _downPos.X);
                    ImageFrame.SetTop(panelPicker, _downPos.Y);
                    PickColor(_downPos.X, _downPos.Y, true);

                    // Also, magnifier
                    if (Globals.ShowPreviewWhenPainting || ForceShowPreviewOn)
                    {
                        SetSmoothMagnifier(true);
                        UpdateMagnifier(true, _downPos.X, _downPos.Y);
                    }
                }
                else if (CanPickTarget)
                {
                    SetPickerMode(PickerMode.TargetOnHold);

                    // Show first target
                    _currentTargetCount = 1;
                    _currentTargetIndex = 0;
                    UIElement tarImg = panelTargetPickRoot.Children[_currentTargetIndex];
                    ImageFrame.SetLeft(tarImg, _downPos.X);
                    ImageFrame.SetTop(tarImg, _downPos.Y);

                    // Also, magnifier
                    SetSmoothMagnifier(true);
                    UpdateMagnifier(true, _downPos.X, _downPos.Y);

                    if (UpdateTargetPickingOnMove)
                        PickTarget(_currentTargetIndex, _downPos.X, _downPos.Y);
                }
            }
            else if (_pickerMode == PickerMode.TargetInactive)
            {
                // Choose which target
                _currentTargetIndex = PickClosestTarget(_downPos.X, _downPos.Y);

                // The index is chosen before the mode change, so SetPickerMode marks this marker
                // active.
                SetPickerMode(PickerMode.TargetActive);

                // Show first target
                UIElement tarImg = panelTargetPickRoot.Children[_currentTargetIndex];
                ImageFrame.SetLeft(tarImg, _downPos.X);
                ImageFrame.SetTop(tarImg, _downPos.Y);

                // Also, magnifier
                SetSmoothMagnifier(true);
                UpdateMagnifier(true, _downPos.X, _downPos.Y);

                if (UpdateTargetPickingOnMove)
                    PickTarget(_currentTargetIndex, _downPos.X, _downPos.Y);
            }

        }

        /// <summary>
        /// In smooth mode UpdateMagnifier recenters on every call and returns before moving the
        /// crosshair. So entering smooth mode parks the crosshair at the center once. Leaving it
        /// only clears the flag, and the lines then move in UpdateMagnifier.
        /// </summary>
        private void SetSmoothMagnifier(bool isSmooth)
        {
            if (isSmooth == _isMagnifierSmooth)
                return;
            _isMagnifierSmooth = isSmooth;

            // 100 is the center of the 200-pixel magnifier.
            if (_isMagnifierSmooth)
            {
                lineHoriz.Y1 = MAGNIFIER_SIZE_DIV2;
                lineHoriz.Y2 = MAGNIFIER_SIZE_DIV2;
                lineVert.X1 = MAGNIFIER_SIZE_DIV2;
                lineVert.X2 = MAGNIFIER_SIZE_DIV2;
            }
        }

        /// <summary>
        /// Shows or hides the brush outline only when the requested state changes. Hiding returns
        /// at once. While visible, the ellipses are resized only when BrushAbsoluteSize changed,
        /// and the outline is moved to center.
        /// </summary>
        private void UpdateBrushOutline(bool doShow, System.Windows.Point center)
        {
            if (_brushOutlineVisible == doShow)
            {
                if (!_brushOutlineVisible)
                    return;
            }
            else
            {
                _brushOutlineVisible = doShow;
                if (_brushOutlineVisible)
                    panelBrushOutline.Visibility = Visibility.Visible;
                else
                {
                    panelBrushOutline.Visibility = Visibility.Collapsed;
                    return;
                }
            }

            // The size is compared with a cached value, so repeated moves do not relayout the
            // ellipses.
            int size = BrushAbsoluteSize;
            if (size != _brushVisibleSize)
            {
                _brushVisibleSize = size;
                elOutlineBlack.Width = _brushVisibleSize;
                elOutlineBlack.Height = _brushVisibleSize;
                elOutlineWhite.Width = _brushVisibleSize;
                elOutlineWhite.Height = _brushVisibleSize;
                // Offsetting by minus half the size puts the ellipse's center on the translate
                // origin; for example, size 40 gives -20.
                double halfSize = -_brushVisibleSize * 0.5;
                ImageFrame.SetLeft(elOutlineBlack, halfSize);
                ImageFrame.SetTop(elOutlineBlack, halfSize);
                ImageFrame.SetLeft(elOutlineWhite, halfSize - 1);
                ImageFrame.SetTop(elOutlineWhite, halfSize);
            }

            transOutline.X = center.X;
            transOutline.Y = center.Y;
        }

        /// <summary>
        /// Keeps the panel's visibility in sync with doShow and moves the panel to the other side
        /// when the finger enters it. It converts the point to image coordinates, then positions
        /// the magnified image either on every call in smooth mode or only when the point nears the
        /// window edge otherwise.
        /// </summary>
        private void UpdateMagnifier(bool doShow, double x, double y)
        {
            // This does not update constantly, it must have a significant change in x or y
            // in order to update.

            // First test visibility
            if (_isMagnifierVisible == doShow)
            {
                if (!_isMagnifierVisible)
                    return;
            }
            else
            {
                _isMagnifierVisible = doShow;
                if (_isMagnifierVisible)
                    panelMagnifier.Visibility = Visibility.Visible;
                else
                {
                    panelMagnifier.Visibility = Visibility.Collapsed;
                    return;
                }
            }

            // The test uses frame coordinates; for example, a finger at x 150 inside the band
            // moves the panel to FrameWidth - 200.
            if (_isMagnifierOnLeft)
            {
                if (x < MAGNIFIER_SIZE && y > _magnifierTop &&
                    y < _magnifierTop + MAGNIFIER_SIZE)
                {
                    ImageFrame.SetLeft(panelMagnifier, FrameWidth - MAGNIFIER_SIZE);
                    _isMagnifierOnLeft = false;
                }
            }
            else
            {
                if (x > FrameWidth - MAGNIFIER_SIZE && y > _magnifierTop &&
                    y < _magnifierTop + MAGNIFIER_SIZE)
                {
                    ImageFrame.SetLeft(panelMagnifier, MAGNIFIER_MOVE_MARGIN);
                    _isMagnifierOnLeft = true;
                }
            }

            // Update frame coordinates... because we want our image to accurately show the actual coords.
            x = (x - _translationX) * _cursor.OneOverZoom;
            y = (y - _translationY) * _cursor.OneOverZoom;

            // x and y are now image-pixel coordinates, because the magnifier shows the bitmap
            // offset in image pixels.
            if (_isMagnifierSmooth)
            {
                // Puts the point at the panel center; for example, x 300 sets the image's left to
                // -200, so image pixel 300 lands at panel x 100.
                _magnifierX = x - MAGNIFIER_SIZE_DIV2;
                _magnifierY = y - MAGNIFIER_SIZE_DIV2;
                ImageFrame.SetLeft(imgMagnifier, MAGNIFIER_SIZE_DIV2 - x);
                ImageFrame.SetTop(imgMagnifier, MAGNIFIER_SIZE_DIV2 - y);
                return;
            }
            else
            {
                // The window keeps a 10-pixel inner margin; for example, with _magnifierX 200, x
                // 395 passes 390 and triggers a recenter, while x 385 only moves the crosshair.
                if (x < _magnifierX + MARGIN_TO_CENTER || x > _magnifierX + MAGNIFIER_SIZE - MARGIN_TO_CENTER ||
                    y < _magnifierY + MARGIN_TO_CENTER || y > _magnifierY + MAGNIFIER_SIZE - MARGIN_TO_CENTER)
                {
                    _magnifierX = x - MAGNIFIER_SIZE_DIV2;
                    _magnifierY = y - MAGNIFIER_SIZE_DIV2;
                    ImageFrame.SetLeft(imgMagnifier, MAGNIFIER_SIZE_DIV2 - x);
                    ImageFrame.SetTop(imgMagnifier, MAGNIFIER_SIZE_DIV2 - y);
                }
            }
            // The crosshair marks the point's offset inside the current window.
            lineHoriz.Y1 = y - _magnifierY;
            lineHoriz.Y2 = y - _magnifierY;
            lineVert.X1 = x - _magnifierX;
            lineVert.X2 = x - _magnifierX;
        }

        #endregion
   
        #region Mouse Events

        /// <summary>
        /// Ignored during a pinch or without an image. It captures the mouse so moves and the up
        /// keep arriving, and records _downPos. Routing then goes one of four ways: one-finger pan
        /// stops here; TargetInactive starts the short hold timer; None with picking allowed starts
        /// the color hold timer; anything else starts the tool at once, or defers the tool's down
        /// to the first move or the up.
        /// </summary>
        private void frameRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_inPinch)
                return;

            if (_currentImage == null)
                return;

            // Capture is released in frameRoot_MouseLeftButtonUp, except when that handler returns
            // early during a pinch.
            frameRoot.CaptureMouse();

            _isMouseDown = true;
            _signaledMouseDown = false;

            // Get position relative to this
            _downPos = e.GetPosition(frameRoot);

            // The down itself gives a fresh start position, so any re-base request left over from
            // a pinch is dropped.
            _mustUpdateLastPos = false;

            // Panning needs only _downPos; it neither starts the hold timer nor talks to the tool.
            if (CanPanWithOneFinger) // don't care about other stuff...
                return;

            if (_pickerMode == PickerMode.TargetInactive)
            {
                _holdTimer.Interval = TargetPickTime;
                _holdTimer.Start();
                _holdTimerEnabled = true;
                return;
            }
            else if (CanPickColor || CanPickTarget)
            {
                // If picking is allowed but a picker mode other than None is active, control falls
                // through to the painting path below.
                if (_pickerMode == PickerMode.None)
                {
                    _holdTimer.Interval = ColorPickTime;
                    _holdTimer.Start();
                    _holdTimerEnabled = true;
                    return;
                }
            }

            // The tool gets the screen point and the point minus the translation.
            _tempPoint2.X = _downPos.X - _translationX;
            _tempPoint2.Y = _downPos.Y - _translationY;
            if (PaintImmediatelyOnMouseDown && (_currentTool != null && _currentImage != null))
            {
                if (StartPaint != null)
                    StartPaint();

                _currentTool.MouseLeftButtonDown(_downPos, _tempPoint2);
                // Marks the down as sent so MouseMove and MouseLeftButtonUp do not send a second
                // one.
                _signaledMouseDown = true;

                if (ShowBrushOutline)
                    UpdateBrushOutline(true, _downPos);

                if (Globals.ShowPreviewWhenPainting || ForceShowPreviewOn)
                {
                    if (_currentTool != null)
                        UpdateMagnifier(true, _downPos.X, _downPos.Y);
                }
            }
        }

        /// <summary>
        /// Chooses the target to drag. A single target is always 0. Within 400 ms of the previous
        /// call the last index is reused, and each call refreshes the timestamp, so a quick series
        /// keeps the same target. Otherwise it returns the nearest target by squared distance in
        /// normalized coordinates; with zero targets the loop does not run and -1 is returned.
        /// </summary>
        private int PickClosestTarget(double xFrame, double yFrame)
        {
            // Nothing to do for single target:
            if (_currentTargetCount == 1)
            {
                // Resetting _lastPickedIndex here gives a later multi-target call a valid index
                // for the time check.
                _lastPickedIndex = 0;
                return 0;
            }

            // The time check runs before the geometry, so a quick re-grab skips the distance
            // search.
            DateTime time = DateTime.Now;
            if (_lastPickedIndex >= 0 && (time - _lastTimePicked) < _pickTimeThreshold)
            {
                _lastTimePicked = time;
                return _lastPickedIndex;
            }
            // Stored on the searching path too, so the next call within 400 ms reuses this result.
            _lastTimePicked = time;

            // Get normalized frame location:
            xFrame -= _translationX;
            yFrame -= _translationY;
            xFrame *= _cursor.OneOverZoom;
            yFrame *= _cursor.OneOverZoom;

            double xNorm = xFrame / _currentImage.Width;
            double yNorm = yFrame / _currentImage.Height;

            // -1 stays only when no target is checked.
            int closestIndex = -1;
            double minDistance = double.MaxValue;
            for (int i = 0; i < _currentTargetCount; i++)
            {
                double dx = _targetsLoc[i << 1] - xNorm;
                double dy = _targetsLoc[(i << 1) + 1] - yNorm;
                // Squared distance keeps the same order as true distance, so no square root is
                // needed. x and y are normalized by the image width and height separately.
                double distance = (dx * dx + dy * dy);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestIndex = i;
                }
            }
            _lastPickedIndex = closestIndex;
            return closestIndex;
        }

        /// <summary>
        /// Re-bases after a pinch, pans in one-finger mode, and drops moves to the same point. It
        /// cancels a pending hold once travel reaches HoldDelta, then routes by picker mode: drag
        /// the color picker, drag a target, or forward to the tool.
        /// </summary>
        private void frameRoot_MouseMove(object sender, MouseEventArgs e)
        {
            if (_currentImage == null)
                return;

            _tempPoint1 = e.GetPosition(frameRoot);

            // Taking the current point as the start prevents a jump after a pinch.
            if (_mustUpdateLastPos)
            {
                _downPos.X = _tempPoint1.X;
                _downPos.Y = _tempPoint1.Y;
                _mustUpdateLastPos = false;

                if (CanPanWithOneFinger) // don't care about other stuff...
                    return;
            }

            if (CanPanWithOneFinger) // pan
            {
                // Panning changes only the offsets, with no snapping and no change to scale or
                // cursor zoom. _downPos moves each time, so every delta is measured from the
                // previous move.
                _translationX += (float)(_tempPoint1.X - _downPos.X);
                _translationY += (float)(_tempPoint1.Y - _downPos.Y);
                _transformMatrix.OffsetX = _translationX;
                _transformMatrix.OffsetY = _translationY;
                _transform.Matrix = _transformMatrix;

                _downPos = _tempPoint1;
                return;
            }  

            // Exact repeats are ignored so a stationary finger does not cancel the hold or redraw.
            if (_tempPoint1.X == _downPos.X && _tempPoint1.Y == _downPos.Y)
                return;

            // While the hold is pending, small jitter is swallowed.
            if (_holdTimerEnabled)
            {
                // detect movement
                int deltaX = (int)(_tempPoint1.X - _downPos.X);
                int deltaY = (int)(_tempPoint1.Y - _downPos.Y);
                if (deltaX < 0)
                    deltaX = -deltaX;
                if (deltaY < 0)
                    deltaY = -deltaY;
                // For example, a delta of (5, 11) keeps the hold, while (12, 0) cancels it and
                // falls through to normal handling.
                if (deltaX < HoldDelta && deltaY < HoldDelta)
                    return;

                _holdTimer.Stop();
                _holdTimerEnabled = false;
            }

            // Checked after the timer handling, so moving during a pinch still cancels a hold.
            if (_inPinch)
                return;

            if (Globals.ShowPreviewWhenPainting || ForceShowPreviewOn)
            {
                if (_currentTool != null)
                    UpdateMagnifier(true, _tempPoint1.X, _tempPoint1.Y);
            }

            // The picker mode decides whether this move drags the color picker, drags a target, or
            // goes to the tool.
            switch (_pickerMode)
            {
                case PickerMode.ColorOnHold:
                    ImageFrame.SetLeft(panelPicker, _tempPoint1.X);
                    ImageFrame.SetTop(panelPicker, _tempPoint1.Y);
                    PickColor(_tempPoint1.X, _tempPoint1.Y, false);
                    return;

                case PickerMode.TargetOnHold:
                case PickerMode.TargetActive:
                case PickerMode.TargetInactive:

                    // Only choose which target at beginning move
                    if (_currentTargetIndex < 0)
                        _currentTargetIndex = 
                            PickClosestTarget(_tempPoint1.X, _tempPoint1.Y);

                    // Activate if needed
                    if (_pickerMode == PickerMode.TargetInactive)
                        SetPickerMode(PickerMode.TargetActive);

                    // The marker follows the finger in screen coordinates; the stored normalized
                    // value changes only through PickTarget or at release.
                    UIElement tarImg = panelTargetPickRoot.Children[_currentTargetIndex];
                    ImageFrame.SetLeft(tarImg, _tempPoint1.X);
                    ImageFrame.SetTop(tarImg, _tempPoint1.Y);

                    // If magnifier hasn't been shown up to now...
                    if (!(Globals.ShowPreviewWhenPainting || ForceShowPreviewOn))
                        UpdateMagnifier(true, _tempPoint1.X, _tempPoint1.Y);

                    // Target dragging uses the smooth magnifier, which keeps the crosshair
                    // centered.
                    if (!_isMagnifierSmooth)
                        SetSmoothMagnifier(true);

                    if (UpdateTargetPickingOnMove)
                        PickTarget(_currentTargetIndex, _tempPoint1.X, _tempPoint1.Y);

                    return;

                default:

                    // Painting uses the non-smooth magnifier, which recenters only near its edge.
                    if (_isMagnifierSmooth)
                        SetSmoothMagnifier(false);

                    if (_currentTool == null)
                        return;

                    // When the down was deferred, it is sent now with the original press point as
                    // the stroke start.
                    if (!_signaledMouseDown)
                    {
                        _tempPoint2.X = _downPos.X - _translationX;
                        _tempPoint2.Y = _downPos.Y - _translationY;
                        if (_currentTool != null && _currentImage != null)
                        {
                            if (StartPaint != null)
                                StartPaint();

                            _currentTool.MouseLeftButtonDown(_downPos, _tempPoint2);
                            if (ShowBrushOutline)
                                UpdateBrushOutline(true, _downPos);
                        }
                        _signaledMouseDown = true;
                    }

                    // Copying the point and then subtracting gives the translated coordinate
                    // without changing _tempPoint1.
                    _tempPoint2 = _tempPoint1;
                    _tempPoint2.X -= _translationX;
                    _tempPoint2.Y -= _translationY;
                    if (_currentTool != null && _currentImage != null)
                    {
                        _currentTool.MouseMove(_tempPoint1, _tempPoint2);
                        if (ShowBrushOutline)
                            UpdateBrushOutline(true, _tempPoint1);
                    }

                    // Commit effect changes.
                    if (_currentImage != null)
                        _currentImage.CommitIfNeededAndTime();

                    return;
            }

        }

        /// <summary>
        /// Stops any pending hold first, even during a pinch, so a late tick cannot enter a picker
        /// mode. Then it routes the release: accept a color, finish a held target and return to
        /// None, drop a dragged target back to TargetInactive, or close the tool stroke.
        /// </summary>
        private void frameRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Always stopped here, so a tap never triggers a pick after the finger lifts.
            if (_holdTimerEnabled)
            {
                _holdTimer.Stop();
                _holdTimerEnabled = false;
            }

            if (_inPinch)
                return;

            // Released before the image check, so an image set to null mid-drag does not keep the
            // capture.
            frameRoot.ReleaseMouseCapture();
            if (_currentImage == null)
                return;

            _isMouseDown = false;

            if (CanPanWithOneFinger) // don't care about other stuff...
                return;

            if (_isMagnifierVisible)
                UpdateMagnifier(false, 0, 0);

            switch (_pickerMode)
            {
                case PickerMode.ColorOnHold:
                    StopColorPickingAndAcceptColor();
                    break;

                case PickerMode.TargetOnHold:

                    // The release point, not the last move, sets the final target location.
                    _tempPoint1 = e.GetPosition(frameRoot);

                    if (_currentTargetIndex < 0)
                        _currentTargetIndex =
                            PickClosestTarget(_tempPoint1.X, _tempPoint1.Y);

                    PickTarget(_currentTargetIndex, _tempPoint1.X, _tempPoint1.Y);

                    StopTargetPickingAndAcceptTarget();
                    // Resetting to -1 makes the next drag choose the closest target again.
                    _currentTargetIndex = -1;
                    break;

                case PickerMode.TargetActive:
                case PickerMode.TargetInactive:

                    _tempPoint1 = e.GetPosition(frameRoot);

                    if (_currentTargetIndex < 0)
                        _currentTargetIndex =
                            PickClosestTarget(_tempPoint1.X, _tempPoint1.Y);

                    // The index is still set, so SetPickerMode marks this marker inactive.
                    SetPickerMode(PickerMode.TargetInactive);

                    UIElement tarImg = panelTargetPickRoot.Children[_currentTargetIndex];
                    ImageFrame.SetLeft(tarImg, _tempPoint1.X);
                    ImageFrame.SetTop(tarImg, _tempPoint1.Y);

                    PickTargetSignalEnd(_currentTargetIndex, _tempPoint1.X, _tempPoint1.Y);

                    _currentTargetIndex = -1;
                    break;

                default:

                    if (_currentTool == null)
                        return;

                    // If the stroke already started, only the flag is cleared. A tap without a
                    // move gets a down sent here, so the tool always sees a down/up pair.
                    if (_signaledMouseDown)
                    {
                        _signaledMouseDown = false;
                    }
                    else
                    {
                        // get rid of no-move mouse up, pretend move first
                        _tempPoint2.X = _downPos.X - _translationX;
                        _tempPoint2.Y = _downPos.Y - _translationY;
                        if (_currentTool != null && _currentImage != null)
                        {
                            if (StartPaint != null)
                                StartPaint();

                            _currentTool.MouseLeftButtonDown(_downPos, _tempPoint2);
                            if (ShowBrushOutline)
                                UpdateBrushOutline(true, _downPos);
                        }
                    }

                    // The up goes to the tool with the release point, not _downPos.
                    _tempPoint1 = e.GetPosition(frameRoot);
                    _tempPoint2 = _tempPoint1;
                    _tempPoint2.X -= _translationX;
                    _tempPoint2.Y -= _translationY;
                    if (_currentTool != null && _currentImage != null)
                    {
                        _currentTool.MouseLeftButtonUp(_tempPoint1, _tempPoint2);

                        if (ShowBrushOutline)
                            UpdateBrushOutline(false, _tempPoint1);

                        if (EndPaint != null)
                            EndPaint();
                    }

                    break;
            }
        }

        #endregion

        #region Stopping Color Picking and accepting new color or going with the old...

        /// <summary>
        /// Accepting reports the color left in _brushPicker by the last PickColor.
        /// </summary>
        private void StopColorPickingAndAcceptColor()
        {
            SetPickerMode(PickerMode.None);
            if (ColorSelected != null)
                ColorSelected(this, _brushPicker.Color);
            // That's it... it's accepted
        }

        /// <summary>
        /// Cancelling resends the color saved on the first sample, but only if one was saved.
        /// </summary>
        private void StopColorPickingAndCancelColor()
        {
            SetPickerMode(PickerMode.None);
            if (_isOldColorValid && ColorSelected != null)
                ColorSelected(this, _oldColor);

            // That's it... it's cancelled.
        }

        /// <summary>
        /// TargetActive returns to TargetInactive, so the markers stay shown; TargetOnHold returns
        /// to None.
        /// </summary>
        private void StopTargetPickingAndCancelTarget()
        {
            if (_pickerMode == PickerMode.TargetActive)
                SetPickerMode(PickerMode.TargetInactive);
            else if (_pickerMode == PickerMode.TargetOnHold)
                SetPickerMode(PickerMode.None);

            // Only a drag that already saved a snapshot has locations to restore; the markers and
            // listeners are then updated to match.
            if (_oldTargetValuesValid)
            {
                Array.Copy(_oldTargetsLoc, _targetsLoc, _currentTargetCount * 2);
                UpdateTargetsLocation();

                if (TargetsSelected != null)
                    TargetsSelected(false, _currentTargetCount, -1, _targetsLoc);
            }
            _oldTargetValuesValid = false;
        }

        /// <summary>
        /// Hides the pickers and reports the final locations with index -1.
        /// </summary>
        private void StopTargetPickingAndAcceptTarget()
        {
            SetPickerMode(PickerMode.None);
            if (TargetsSelected != null)
                TargetsSelected(false, _currentTargetCount, -1, _targetsLoc);
            _oldTargetValuesValid = false;
        }

        #endregion

        #region Internal Event handlers

        /// <summary>
        /// Setting the same instance does nothing. Otherwise the ImageChanged subscription moves
        /// from the old image to the new one, the tool is told about the new image, and the
        /// preview, magnifier and overlay are bound to its commit surface.
        /// </summary>
        public void SetImage(ImageData image)
        {
            if (object.ReferenceEquals(_currentImage, image))
                return;

            // Unsubscribing keeps the old image from calling back into this frame.
            if (_currentImage != null)
                _currentImage.ImageChanged -= _currentImage_ImageChanged;
            _currentImage = image;
            if (_currentTool != null)
                _currentTool.SetImage(_currentImage);

            // With a null image the sources are cleared and no handler is attached.
            if (_currentImage == null)
            {
                imgPreview.Source = null;
                imgMagnifier.Source = null;
                return;
            }

            _currentImage.ImageChanged += _currentImage_ImageChanged;
            if (_isPickingTarget)
                UpdateTargetsLocation();

            imgPreview.Source = _currentImage.CommitSurface.Bitmap;
            imgMagnifier.Source = _currentImage.CommitSurface.Bitmap;

            // The overlay is sized to the image in image pixels; the shared transform scales it on
            // screen.
            if (_isOverlayVisible)
            {
                overlay.Width = _currentImage.CommitSurface.Width;
                overlay.Height = _currentImage.CommitSurface.Height;
            }
        }

        /// <summary>
        /// Rebinds the preview and magnifier only when the commit surface now holds a different
        /// bitmap instance. It keeps the overlay sized, and refits when the dimensions changed.
        /// </summary>
        private void _currentImage_ImageChanged(WriteableBitmap newImage, bool dimensionsChanged)
        {
            // The reference comparison avoids reassigning Source when only pixels changed.
            if (!object.ReferenceEquals(imgPreview.Source, _currentImage.CommitSurface.Bitmap))
            {
                imgPreview.Source = _currentImage.CommitSurface.Bitmap;
                imgMagnifier.Source = _currentImage.CommitSurface.Bitmap;
            }

            if (_isOverlayVisible)
            {
                overlay.Width = _currentImage.CommitSurface.Width;
                overlay.Height = _currentImage.CommitSurface.Height;
            }

            // New dimensions need a new fit
            if (dimensionsChanged)
                Fit();
        }

        #endregion

        #region Picker Mode

        /// <summary>
        /// Switches panel visibility and the active flag of the current target marker. The same
        /// mode is a no-op, so the IsActive flags change only on a real transition. An unknown
        /// value throws after the field is already set.
        /// </summary>
        private void SetPickerMode(PickerMode mode)
        {
            if (_pickerMode == mode)
                return;

            _pickerMode = mode;

            switch (_pickerMode)
            {
                case PickerMode.None:
                    panelPickerRoot.Visibility = Visibility.Collapsed;
                    panelTargetPickRoot.Visibility = Visibility.Collapsed;
                    break;
                case PickerMode.ColorOnHold:
                    panelPickerRoot.Visibility = Visibility.Visible;
                    panelTargetPickRoot.Visibility = Visibility.Collapsed;
                    break;
                case PickerMode.TargetOnHold:
                case PickerMode.TargetActive:
                    panelPickerRoot.Visibility = Visibility.Collapsed;
                    panelTargetPickRoot.Visibility = Visibility.Visible;

                    // The flag is applied only when a target index is set; otherwise no marker
                    // changes.
                    if (_currentTargetIndex >= 0)
                    {
                        TargetPick tp = panelTargetPickRoot.
                            Children[_currentTargetIndex] as TargetPick;
                        tp.IsActive = true;
                    }
                    break;
                case PickerMode.TargetInactive:
                    panelPickerRoot.Visibility = Visibility.Collapsed;
                    panelTargetPickRoot.Visibility = Visibility.Visible;

                    if (_currentTargetIndex >= 0)
                    {
                        TargetPick tp = panelTargetPickRoot.
                            Children[_currentTargetIndex] as TargetPick;
                        tp.IsActive = false;
                    }
                    break;
                // Reached only for a mode value that none of the cases handle.
                default:
                    throw new ArgumentException("Unknown picker mode: " + _pickerMode);
            }
        }

        #endregion

        #region Target Picking

        /// <summary>
        /// Returns the first target in image pixels, truncated; for example, 0.25 of a 640-pixel
        /// width gives 160.
        /// </summary>
        public void GetTargetLocation(out int x, out int y)
        {
            x = (int)(_targetsLoc[0] * _currentImage.Width);
            y = (int)(_targetsLoc[1] * _currentImage.Height);
        }

        public void GetTargetLocationNormalized(out double xNorm, out double yNorm)
        {
            xNorm = _targetsLoc[0];
            yNorm = _targetsLoc[1];
        }

        /// <summary>
        /// Restarts picking with the first target only, so the count becomes 1.
        /// </summary>
        public void StartPickingTarget()
        {
            StartPickingTargets(_targetsLoc[0], _targetsLoc[1]);
        }

        /// <summary>
        /// Takes x,y pairs of normalized locations; an odd trailing value is dropped by the shift.
        /// For example, 4 values give 2 targets. At most MAX_TARGET_COUNT pairs fit in _targetsLoc.
        /// It enters TargetInactive, shows only the markers in use and positions them.
        /// </summary>
        public void StartPickingTargets(params double[] locationsNorm)
        {
            if (_pickerMode != PickerMode.TargetInactive)
                SetPickerMode(PickerMode.TargetInactive);

            _isPickingTarget = true;
            // The shift halves the length, rounding down.
            _currentTargetCount = locationsNorm.Length >> 1;
            Array.Copy(locationsNorm, _targetsLoc, _currentTargetCount * 2);

            // Show only the targets in use
            UIElementCollection targets = panelTargetPickRoot.Children;
            // Markers beyond the count are collapsed, so a stale second marker is hidden when only
            // one target is used.
            for (int i = 0; i < _currentTargetCount; i++)
                targets[i].Visibility = Visibility.Visible;

            int targetElementCount = targets.Count;
            for (int i = _currentTargetCount; i < targetElementCount; i++)
                targets[i].Visibility = Visibility.Collapsed;

            UpdateTargetsLocation();
        }

        /// <summary>
        /// Does nothing unless picking was started through StartPickingTargets; otherwise it hides
        /// every picker via None.
        /// </summary>
        public void StopPickingTargets()
        {
            if (!_isPickingTarget)
                return;

            _isPickingTarget = false;
            SetPickerMode(PickerMode.None);
        }

        /// <summary>
        /// Only the markers in use are changed; IsSimple is the inverse of doShow.
        /// </summary>
        public void ShowTargetCircleForVisibleTargets(bool doShow)
        {
            for (int i = 0; i < _currentTargetCount; i++)
            {
                TargetPick tp = (TargetPick)panelTargetPickRoot.Children[i];
                tp.IsSimple = !doShow;
            }
        }

        /// <summary>
        /// Maps each normalized location to screen: left = x * width * zoom + translation. For
        /// example, 0.5 * 640 * 0.75 + 0 = 240.
        /// </summary>
        private void UpdateTargetsLocation()
        {
            if (_currentImage == null)
                return;

            UIElementCollection targets = panelTargetPickRoot.Children;
            for (int i = 0; i < _currentTargetCount; i++)
            {
                // Without an image there is no size to map with, which is why the method returns
                // early above.
                double left = _targetsLoc[i << 1] * _currentImage.Width;
                left = left * _cursor.Zoom + _translationX;
                double top = _targetsLoc[(i << 1) + 1] * _currentImage.Height;
                top = top * _cursor.Zoom + _translationY;

                UIElement tarImg = targets[i];
                ImageFrame.SetLeft(tarImg, left);
                ImageFrame.SetTop(tarImg, top);
            }
        }

        #endregion

        #region Track Mouse while button is down, for tools

        /// <summary>
        /// CompositionTarget.Rendering is a static event that keeps a reference to this frame until
        /// ReleaseTrackingResources removes it. Subscribing twice would also double the handler
        /// calls.
        /// </summary>
        public void InitTrackingResources()
        {
            CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
        }

        public void ReleaseTrackingResources()
        {
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
        }

        /// <summary>
        /// Throttles tool updates to the rate set by IDEAL_DESIRED_FPS. The tool gets the
        /// milliseconds since the last update that ran, so the first update after a long pause
        /// receives a large delta.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_currentTool == null)
                return;

            DateTime now = DateTime.Now;
            TimeSpan delta = now - _lastUpdate;

            // Frames that arrive too soon are skipped without touching _lastUpdate, so the skipped
            // time adds to the next delta.
            if (delta < _timeBetweenUpdates)
                return;
            _lastUpdate = now;

            // Runs on every accepted frame whenever a tool is set, whether or not a finger is
            // down.
            _currentTool.Update((float)delta.TotalMilliseconds);
        }

        #endregion

        #region Overlay

        /// <summary>
        /// Null hides and empties the overlay. A control is sized to the image surface, or to the
        /// frame's actual size when there is no image, and given the shared transform so it zooms
        /// and pans with the image.
        /// </summary>
        public void SetOverlayControl(FrameworkElement control)
        {
            if (control == null)
            {
                _isOverlayVisible = false;
                overlay.Content = null;
                overlay.Visibility = Visibility.Collapsed;
            }
            else
            {
                _isOverlayVisible = true;
                overlay.Content = control;
                if (_currentImage != null)
                {
                    overlay.Width = _currentImage.CommitSurface.Width;
                    overlay.Height = _currentImage.CommitSurface.Height;
                }
                else
                {
                    overlay.Width = base.ActualWidth;
                    overlay.Height = base.ActualHeight;
                }
                // The same transform instance the preview uses, so there is no separate update
                // path.
                control.RenderTransform = _transform;
                overlay.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Reset touch

        /// <summary>
        /// Only returns the picker mode to None; it does not stop the hold timer, restore colors or
        /// targets, or end a tool stroke.
        /// </summary>
        public void ResetTouchStates()
        {
            // Just cancel anything...
            SetPickerMode(PickerMode.None);
        }

        #endregion

        #region PROPERTIES

        
        /// <summary>
        /// Shows the magnifier while painting or color picking even when
        /// Globals.ShowPreviewWhenPainting is off.
        /// </summary>
        public bool ForceShowPreviewOn;
        public bool PaintImmediatelyOnMouseDown; // set to true -> good for drawing, false -> good for selections and renewable effects
        /// <summary>
        /// Used only when CanPickColor is false, because a hold from None tries color first.
        /// </summary>
        public bool CanPickTarget;
        public bool CanPanWithOneFinger;        // instead of colors or effects - confusing but allows free movement
        /// <summary>
        /// When set, targets are reported during the hold and the drag; otherwise the stored
        /// location changes only at release.
        /// </summary>
        public bool UpdateTargetPickingOnMove;

        public bool UseOriginalForColorPicker;  // sample colors from original surface.

        /// <summary>
        /// Recomputed on every scale change; it gates the outline updates sent with tool events.
        /// </summary>
        private bool ShowBrushOutline;
        public bool AlwaysHideBrushOutline;     // set to true in effects which don't need/want a brush outline or initially start to show it

        /// <summary>
        /// Passed to each new tool through Selected; its Zoom mirrors _scale.
        /// </summary>
        private NullCursor _cursor = new NullCursor();

        /// <summary>
        /// On by default, so a hold picks a color unless this is turned off.
        /// </summary>
        public bool CanPickColor = true;

        /// <summary>
        /// Used by Fit, Fill and the magnifier's side switch; Orientation_NYI swaps the two.
        /// </summary>
        public int FrameWidth = Globals.SCREEN_WIDTH;
        public int FrameHeight = Globals.SCREEN_HEIGHT;

        /// <summary>
        /// The outline diameter in frame pixels, read each time the outline is drawn.
        /// </summary>
        public int BrushAbsoluteSize = MAGNIFIER_SIZE;

        /// <summary>
        /// Assigning the same tool again is a no-op. A new tool receives the current image and the
        /// cursor.
        /// </summary>
        public Fantasia.Tools.Tool CurrentTool
        {
            get { return _currentTool; }
            set
            {
                if (object.ReferenceEquals(_currentTool, value))
                    return;

                _currentTool = value;
                _currentTool.SetImage(_currentImage);
                _currentTool.Selected(_cursor);
            }
        }

        private Fantasia.Tools.Tool _currentTool;

        /// <summary>
        /// Setter only. A change swaps FrameWidth and FrameHeight and reassigns the unchanged
        /// matrix; it does not refit the image.
        /// </summary>
        public Microsoft.Phone.Controls.PageOrientation Orientation_NYI
        {
            set  // Call right after construction
            {
                if (_orientation == value)
                    return;

                _orientation = value;

                // A plain swap through a temporary.
                int temp = FrameWidth;
                FrameWidth = FrameHeight;
                FrameHeight = temp;

                _transform.Matrix = _transformMatrix;
            }
        }

        private PageOrientation _orientation = PageOrientation.PortraitUp;
        /// <summary>
        /// Shared by imgPreview and any overlay control.
        /// </summary>
        private MatrixTransform _transform = new MatrixTransform();
        private System.Windows.Media.Matrix _transformMatrix;
        private SolidColorBrush _brushPicker = new SolidColorBrush();
       

        public event NotificationHandler StartPaint;
        public event NotificationHandler EndPaint;

        /// <summary>
        /// Plain delegate fields rather than events, so an assignment replaces any earlier handler.
        /// </summary>
        public NotificationHandler PinchStarted;
        public NotificationHandler PinchCompleted;
        public ScaleChangedHandler ScaleChanged;
        public event ColorSelectedHandler ColorSelected;
        public event ColorSelectingWithPreviousHandler ColorSelecting;
        public event TargetSelectedHandler TargetsSelected;

        /// <summary>
        /// A hold for a new color or target needs 0.7 s; grabbing an existing target needs only 0.2
        /// s.
        /// </summary>
        private TimeSpan ColorPickTime = TimeSpan.FromSeconds(0.7);
        private TimeSpan TargetPickTime = TimeSpan.FromSeconds(0.2);

        #region Calculated in Touch Gesture Processing
        
        /// <summary>
        /// The pinch baseline; Fit, Fill, SetTransformState and PinchComplete update it.
        /// </summary>
        float _initialScale = 1;
        float _scale = 1;

        float _bestFitScale = 1;
        /// <summary>
        /// Until Fit or Fill runs, the band is 0.06 around a best fit of 1.
        /// </summary>
        float _scaleActualSnap = SCALE_SNAP_TOLERANCE;

        #endregion

        #region Magnifier Fields

        /// <summary>
        /// Starts as true, so the first SetSmoothMagnifier(true) returns without touching the
        /// crosshair.
        /// </summary>
        private bool _isMagnifierSmooth = true;
        private bool _isMagnifierOnLeft = true;

        #endregion

        #region Brush Outline Fields
        
        /// <summary>
        /// Mirrors panelBrushOutline's visibility so UpdateBrushOutline can tell when the state
        /// changes.
        /// </summary>
        private bool _brushOutlineVisible;
        private int _brushVisibleSize;

        #endregion

        /// <summary>
        /// True between a press and its release or a pinch; only the pinch path reads it, to end an
        /// open stroke.
        /// </summary>
        private bool _isMouseDown;

        #region Color Picker Fields

        /// <summary>
        /// Set by the first color sample of a hold and read on cancel.
        /// </summary>
        private bool _isOldColorValid;
        private Color _oldColor;

        /// <summary>
        /// Packed ARGB ints from the line picker bitmap, row-major with _linePickerWidth per row.
        /// </summary>
        private int[] _linePickerPixels;
        private int _linePickerWidth;
        private int _linePickerHeight;

        #endregion

        #region Target Picker Fields

        private bool _isOverlayVisible;
        /// <summary>
        /// Set by StartPickingTargets and cleared by StopPickingTargets; makes SetImage reposition
        /// the markers.
        /// </summary>
        private bool _isPickingTarget;

        /// <summary>
        /// True while _oldTargetsLoc holds the pre-drag locations for a cancel.
        /// </summary>
        private bool _oldTargetValuesValid;
        /// <summary>
        /// -1 means no target is chosen for the current drag.
        /// </summary>
        private int _currentTargetIndex = -1;
        /// <summary>
        /// The number of x,y pairs in use in _targetsLoc.
        /// </summary>
        private int _currentTargetCount = 1;
        /// <summary>
        /// Normalized image coordinates, where 0..1 spans the image.
        /// </summary>
        private double[] _targetsLoc = new double[MAX_TARGET_COUNT * 2];
        private double[] _oldTargetsLoc = new double[MAX_TARGET_COUNT * 2];

        /// <summary>
        /// The last index chosen, with its timestamp, kept for the 400 ms reuse in
        /// PickClosestTarget.
        /// </summary>
        private int _lastPickedIndex = -1;
        private DateTime _lastTimePicked = DateTime.MinValue;
        private TimeSpan _pickTimeThreshold = TimeSpan.FromMilliseconds(400);
        
        #endregion

        #region Internal Fields

        /// <summary>
        /// True from the first pinch gesture until PinchComplete; every mouse handler returns early
        /// while it is set.
        /// </summary>
        private bool _inPinch;
        /// <summary>
        /// The pinch-start finger offsets; _distance is the baseline divisor for the scale ratio.
        /// </summary>
        float _dx;
        float _dy;
        float _distance;

        /// <summary>
        /// The pinch-start midpoint in frame pixels, and the image point under it that the pinch
        /// keeps under the fingers.
        /// </summary>
        float _centerXScreen;
        float _centerYScreen;
        float _centerXImageCoord;
        float _centerYImageCoord;

        /// <summary>
        /// The image origin's offset in frame pixels; screen = image * scale + translation.
        /// </summary>
        float _translationX;
        float _translationY;

        #endregion

        #region Local copy of current image + notification of changes Field

        /// <summary>
        /// All drawing, picking and sizing goes through this image; SetImage is the only way to
        /// change it.
        /// </summary>
        private ImageData _currentImage;

        #endregion

        #region Generic Utility Methods

        /// <summary>
        /// Maps a normalized rectangle to frame pixels. For example, x 0.5 with width 640, zoom 0.5
        /// and translation 20 gives 180, and a width of 0.25 gives 80.
        /// </summary>
        public void Denormalize(ref double x, ref double y, ref double width, ref double height)
        {
            x *= _currentImage.Width;
            x = x * _cursor.Zoom + _translationX;

            y *= _currentImage.Height;
            y = y * _cursor.Zoom + _translationY;

            width *= _currentImage.Width * _cursor.Zoom;
            height *= _currentImage.Height * _cursor.Zoom;
        }

        /// <summary>
        /// The inverse of Denormalize; for example, x 180 minus 20 is 160, and 160 / (640 * 0.5) =
        /// 0.5.
        /// </summary>
        public void Normalize(ref double x, ref double y, ref double width, ref double height)
        {
            x -= _translationX;
            double widthZ = 1.0 / (_currentImage.Width * _cursor.Zoom);
            x *= widthZ;

            y -= _translationY;
            double heightZ = 1.0 / (_currentImage.Height * _cursor.Zoom);
            y *= heightZ;

            width *= widthZ;
            height *= heightZ;
        }

        #endregion

        /// <summary>
        /// Routes every mouse event; it is changed only through SetPickerMode, which keeps panel
        /// visibility in step.
        /// </summary>
        private PickerMode _pickerMode;

        #region Position and size properties on tool bar

        /// <summary>
        /// Set from outside; ProcessTouchGestures subtracts them from every gesture position.
        /// </summary>
        public float Left;
        public float Top;

        /// <summary>
        /// The magnifier panel's top in frame pixels, set by SetMagnifierControlTop.
        /// </summary>
        private int _magnifierTop;

        #endregion

        #region Mouse tracking tool feature

        /// <summary>
        /// _holdTimerEnabled mirrors whether the timer is running, so the handlers can check it
        /// cheaply.
        /// </summary>
        private DispatcherTimer _holdTimer;
        private bool _holdTimerEnabled;

        /// <summary>
        /// The press point; panning and the post-pinch re-base move it.
        /// </summary>
        private System.Windows.Point _downPos;
        private System.Windows.Point _tempPoint1;
        private System.Windows.Point _tempPoint2;
        /// <summary>
        /// About 11.1 ms between tool updates.
        /// </summary>
        private TimeSpan _timeBetweenUpdates = TimeSpan.FromMilliseconds(1000.0 / IDEAL_DESIRED_FPS);
        private DateTime _lastUpdate = DateTime.Now;

        #endregion

        /// <summary>
        /// Mirrors panelMagnifier's visibility for UpdateMagnifier's change test.
        /// </summary>
        private bool _isMagnifierVisible;
        /// <summary>
        /// The top-left corner of the magnified window in image pixels.
        /// </summary>
        private double _magnifierX;
        private double _magnifierY;
        /// <summary>
        /// Set by PinchComplete and consumed by the next MouseMove.
        /// </summary>
        private bool _mustUpdateLastPos;
        /// <summary>
        /// True once the tool has received the down for the current press.
        /// </summary>
        private bool _signaledMouseDown;

        #endregion

	}
}
