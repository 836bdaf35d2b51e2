using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xna.Framework.Input.Touch;

namespace FantasiaPhone
{
    /// <summary>
    /// Moves, zooms and turns a picture shown by an Image whose render transform is Transform (with
    /// its origin at the image centre). The scale is the shown width over the bitmap's pixel width:
    /// the controller sets the transform's translation and rotation itself and reports the new
    /// image size, angle and scale through Update, for the owner to size the image.
    /// One finger pans; a pinch zooms (up to MaxScale) and turns the picture around the fingers,
    /// and at its end an angle near 0 or 90 degrees is handed to RotateTo0 or RotateTo90.
    /// </summary>
    public class TransformController
    {
        public delegate void UpdateHandler(double newWidth, double newHeight, double newAngle, float newScale);

        /// <summary>
        /// Finger travel, in pixels, after which a press is a move and no longer a click.
        /// </summary>
        private const double CLICK_THRESHOLD = 10;

        /// <summary>
        /// At the end of a pinch, angles this close to 0 or 90 degrees are snapped.
        /// </summary>
        private const double SNAP_ANGLE = 8;

        public NotificationHandler RotateTo0;
        public NotificationHandler RotateTo90;
        public NotificationHandler PinchStart;
        public NotificationHandler PinchComplete;

        /// <summary>
        /// With IsClickEnabled, a press released without moving raises Click; a press that moves
        /// raises MoveStartingInsteadOfClick once before the picture follows the finger.
        /// </summary>
        public NotificationHandler Click;
        public NotificationHandler MoveStartingInsteadOfClick;
        public bool IsClickEnabled;

        public UpdateHandler Update;

        public float MaxScale = 1;

        /// <summary>
        /// The bitmap's size in pixels.
        /// </summary>
        public double BitmapOrigWidth = 1;
        public double BitmapOrigHeight = 1;

        /// <summary>
        /// Where the picture's coordinate space starts on the screen; pinch positions come in screen
        /// coordinates.
        /// </summary>
        public float FrameXOrigin;
        public float FrameYOrigin;

        private CompositeTransform _transform;
        private float _scale = 1;

        private bool _isMouseDown;
        private bool _isMoving;
        private Point _posDown;
        private double _translateXDown;
        private double _translateYDown;

        private bool _inPinch;
        private double _pinchDistance;
        private double _pinchAngle;
        private Point _pinchCenter;
        private Point _imageCenterAtPinch;
        private float _scaleAtPinch;
        private double _rotationAtPinch;

        public CompositeTransform Transform
        {
            get { return _transform; }
            set { _transform = value; }
        }

        /// <summary>
        /// Takes the values the picture already shows, without telling the owner.
        /// </summary>
        public void SetTransformValuesNoUpdate(float scale, float translateX, float translateY)
        {
            _scale = scale;
            _transform.TranslateX = translateX;
            _transform.TranslateY = translateY;
        }

        /// <summary>
        /// Places the picture at scale with its unturned top-left corner at (translateX, translateY),
        /// keeping its angle, and tells the owner.
        /// </summary>
        public void SetTransform(float scale, float translateX, float translateY)
        {
            SetTransform(scale, translateX, translateY, (float)_transform.Rotation);
        }

        /// <summary>
        /// Places and turns the picture, and tells the owner.
        /// </summary>
        public void SetTransform(float scale, float translateX, float translateY, float angle)
        {
            _scale = scale;
            _transform.TranslateX = translateX;
            _transform.TranslateY = translateY;
            _transform.Rotation = angle;
            RaiseUpdate();
        }

        public void GetTransformValues(out float scale, out float translateX, out float translateY)
        {
            scale = _scale;
            translateX = (float)_transform.TranslateX;
            translateY = (float)_transform.TranslateY;
        }

        /// <summary>
        /// Tells the owner the picture's size and angle again, after it changed the transform itself.
        /// </summary>
        public void UpdateObject()
        {
            RaiseUpdate();
        }

        /// <summary>
        /// The picture's rectangle before its rotation.
        /// </summary>
        public Rect GetBoundsAtZeroRotation()
        {
            return new Rect(_transform.TranslateX, _transform.TranslateY, BitmapOrigWidth * _scale, BitmapOrigHeight * _scale);
        }

        /// <summary>
        /// Shows the whole picture, at its current angle, as large as it fits in rect, centred on
        /// it. The callers that want it upright set the rotation to 0 first. No caller animates.
        /// </summary>
        public void Fit(Rect rect, bool animate)
        {
            Place(rect, false);
        }

        /// <summary>
        /// Covers rect with the picture, at its current angle, at the smallest scale that does,
        /// centred on it.
        /// </summary>
        public void Fill(Rect rect, bool animate)
        {
            Place(rect, true);
        }

        /// <summary>
        /// Sizes an upright image of width x height pixels to cover rect, centred on it.
        /// </summary>
        public static void Fill(Rect rect, CompositeTransform transform, int width, int height, Image image)
        {
            if (width <= 0) width = 1;
            if (height <= 0) height = 1;
            double scale = Math.Max(rect.Width / width, rect.Height / height);
            image.Width = width * scale;
            image.Height = height * scale;
            transform.Rotation = 0;
            transform.TranslateX = rect.X + (rect.Width - image.Width) / 2;
            transform.TranslateY = rect.Y + (rect.Height - image.Height) / 2;
        }

        private void Place(Rect rect, bool cover)
        {
            double angle = _transform.Rotation;
            double radians = angle * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians));
            double sin = Math.Abs(Math.Sin(radians));
            // The size the turned bitmap takes on the screen at scale 1.
            double boundsWidth = BitmapOrigWidth * cos + BitmapOrigHeight * sin;
            double boundsHeight = BitmapOrigWidth * sin + BitmapOrigHeight * cos;

            double scaleX = rect.Width / boundsWidth;
            double scaleY = rect.Height / boundsHeight;
            _scale = (float)(cover ? Math.Max(scaleX, scaleY) : Math.Min(scaleX, scaleY));

            double width = BitmapOrigWidth * _scale;
            double height = BitmapOrigHeight * _scale;
            _transform.Rotation = angle;
            _transform.TranslateX = rect.X + (rect.Width - width) / 2;
            _transform.TranslateY = rect.Y + (rect.Height - height) / 2;

            RaiseUpdate();
        }

        private void RaiseUpdate()
        {
            if (Update != null)
                Update(BitmapOrigWidth * _scale, BitmapOrigHeight * _scale, NormalizeAngle(_transform.Rotation), _scale);
        }

        /// <summary>
        /// The angle in 0 to 360 degrees.
        /// </summary>
        private static double NormalizeAngle(double angle)
        {
            angle %= 360;
            if (angle < 0)
                angle += 360;
            return angle;
        }

        #region Pan

        /// <summary>
        /// Starts a pan on element, which gets the mouse capture. False while a pinch is running: its
        /// fingers move the picture then.
        /// </summary>
        public bool MouseDown(UIElement element, Point position)
        {
            if (_inPinch || _transform == null)
                return false;

            _isMouseDown = true;
            _isMoving = !IsClickEnabled;
            _posDown = position;
            _translateXDown = _transform.TranslateX;
            _translateYDown = _transform.TranslateY;
            element.CaptureMouse();
            return true;
        }

        public void MouseMove(Point position)
        {
            if (!_isMouseDown || _inPinch)
                return;

            double dx = position.X - _posDown.X;
            double dy = position.Y - _posDown.Y;
            if (!_isMoving)
            {
                if (Math.Abs(dx) < CLICK_THRESHOLD && Math.Abs(dy) < CLICK_THRESHOLD)
                    return;

                _isMoving = true;
                if (MoveStartingInsteadOfClick != null)
                    MoveStartingInsteadOfClick();
                // The owner may have pointed the controller at another picture.
                _translateXDown = _transform.TranslateX;
                _translateYDown = _transform.TranslateY;
            }

            _transform.TranslateX = _translateXDown + dx;
            _transform.TranslateY = _translateYDown + dy;
        }

        public void MouseUp(UIElement element)
        {
            element.ReleaseMouseCapture();
            if (!_isMouseDown)
                return;

            _isMouseDown = false;
            if (IsClickEnabled && !_isMoving && Click != null)
                Click();
        }

        #endregion

        #region Pinch

        /// <summary>
        /// Reads the pending pinch gestures. The picture point under the middle of the fingers stays
        /// under it while they spread (zoom) and turn (rotation).
        /// </summary>
        public void ProcessTouchGestures()
        {
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample gesture = TouchPanel.ReadGesture();
                switch (gesture.GestureType)
                {
                    case GestureType.Pinch:
                        Pinch(new Point(gesture.Position.X - FrameXOrigin, gesture.Position.Y - FrameYOrigin),
                            new Point(gesture.Position2.X - FrameXOrigin, gesture.Position2.Y - FrameYOrigin));
                        break;

                    case GestureType.PinchComplete:
                        EndPinch();
                        break;
                }
            }
        }

        private void Pinch(Point p1, Point p2)
        {
            if (_transform == null)
                return;

            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            double distance = Math.Sqrt(dx * dx + dy * dy);
            double angle = Math.Atan2(dy, dx) * 180 / Math.PI;
            Point center = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

            if (!_inPinch)
            {
                // The first sample only records where the fingers start; a pan in progress ends.
                _inPinch = true;
                _isMouseDown = false;
                _pinchDistance = distance < 1 ? 1 : distance;
                _pinchAngle = angle;
                _pinchCenter = center;
                _scaleAtPinch = _scale;
                _rotationAtPinch = _transform.Rotation;
                _imageCenterAtPinch = new Point(_transform.TranslateX + BitmapOrigWidth * _scale / 2,
                    _transform.TranslateY + BitmapOrigHeight * _scale / 2);
                if (PinchStart != null)
                    PinchStart();
                return;
            }

            float maxScale = Math.Max(MaxScale, _scaleAtPinch);
            float minScale = (float)(1 / Math.Min(BitmapOrigWidth, BitmapOrigHeight));
            float scale = (float)(_scaleAtPinch * distance / _pinchDistance);
            if (scale > maxScale) scale = maxScale;
            if (scale < minScale) scale = minScale;
            double zoom = scale / _scaleAtPinch;
            double turn = angle - _pinchAngle;
            // The finger line's angle jumps by 360 degrees where it crosses the negative X axis.
            if (turn > 180) turn -= 360;
            else if (turn <= -180) turn += 360;

            // The picture centre keeps its place relative to the fingers: its offset from their
            // middle is scaled and turned with them.
            double radians = turn * Math.PI / 180;
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);
            double offsetX = (_imageCenterAtPinch.X - _pinchCenter.X) * zoom;
            double offsetY = (_imageCenterAtPinch.Y - _pinchCenter.Y) * zoom;
            double centerX = center.X + offsetX * cos - offsetY * sin;
            double centerY = center.Y + offsetX * sin + offsetY * cos;

            _scale = scale;
            _transform.Rotation = _rotationAtPinch + turn;
            _transform.TranslateX = centerX - BitmapOrigWidth * _scale / 2;
            _transform.TranslateY = centerY - BitmapOrigHeight * _scale / 2;

            RaiseUpdate();
        }

        private void EndPinch()
        {
            if (!_inPinch)
                return;

            _inPinch = false;
            double angle = NormalizeAngle(_transform.Rotation);
            if (angle < SNAP_ANGLE || angle > 360 - SNAP_ANGLE)
            {
                // From just under 360 the turn to 0 is the short one.
                _transform.Rotation = angle > 180 ? angle - 360 : angle;
                if (RotateTo0 != null)
                    RotateTo0();
            }
            else if (Math.Abs(angle - 90) < SNAP_ANGLE)
            {
                if (RotateTo90 != null)
                    RotateTo90();
            }

            if (PinchComplete != null)
                PinchComplete();
        }

        #endregion
    }
}
