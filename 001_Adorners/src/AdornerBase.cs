using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Adorners
{
    /// <summary>
    /// Base of the adorners: moves, sizes and rotates itself from the drags of its thumbs, as each
    /// thumb's DragData says, and hosts one frame.
    /// </summary>
    public class AdornerBase : UserControl
    {
        public delegate void UpdatedHandler();

        /// <summary>
        /// Raised while a drag moves, sizes or rotates the adorner.
        /// </summary>
        public event UpdatedHandler Updated;

        public ActionHandler OperationStarted;
        public ActionHandler OperationCompleted;

        private TranslateTransform _translate;
        private RotateTransform _rotate;
        private Dictionary<Thumb, DragData> _thumbData;
        private ICursor _cursor;
        private IAdornerFrame _frame;

        private bool _isAspectLocked;
        private double _aspectRatio = 1;

        private DragData _drag;
        private Point _pointer;
        private Point _dragStartPointer;
        private double _dragStartAngle;

        public AdornerBase()
        {
            CanMove = true;
            CanSize = true;
            CanRotate = true;
        }

        public bool CanMove { get; set; }
        public bool CanSize { get; set; }
        public bool CanRotate { get; set; }

        /// <summary>
        /// Left of the adorner in its host's coordinates, before rotation about its centre.
        /// </summary>
        public double X
        {
            get { return _translate.X; }
            set { _translate.X = value; }
        }

        public double Y
        {
            get { return _translate.Y; }
            set { _translate.Y = value; }
        }

        /// <summary>
        /// Angle in degrees about the adorner's centre.
        /// </summary>
        public double Angle
        {
            get { return _rotate.Angle; }
            set { _rotate.Angle = value; }
        }

        public void SetCursor(ICursor cursor)
        {
            _cursor = cursor;

            if (_frame != null)
            {
                _frame.SetZoom(_cursor.Zoom);
            }
        }

        public void SetAdornerFrame(IAdornerFrame frame)
        {
            if (_frame != null)
            {
                RemoveAdornerFrame((UIElement)_frame);
                _frame.Detached();
            }

            _frame = frame;

            if (_frame != null)
            {
                AddAdornerFrame((UIElement)_frame);
                _frame.SetZoom(_cursor != null ? _cursor.Zoom : 1);
                _frame.SizeChanged(Width, Height);
                _frame.Attached();
            }
        }

        /// <summary>
        /// Size drags keep the ratio w:h until UnlockAspectRatio.
        /// </summary>
        public void LockAspectRatio(double w, double h)
        {
            _aspectRatio = w / h;
            _isAspectLocked = true;
        }

        public void UnlockAspectRatio()
        {
            _isAspectLocked = false;
        }

        protected void Init(TranslateTransform translate, RotateTransform rotate, Dictionary<Thumb, DragData> thumbData)
        {
            _translate = translate;
            _rotate = rotate;
            _thumbData = thumbData;

            foreach (Thumb thumb in thumbData.Keys)
            {
                thumb.DragStarted += thumb_DragStarted;
                thumb.DragDelta += thumb_DragDelta;
                thumb.DragCompleted += thumb_DragCompleted;
            }
        }

        /// <summary>
        /// Called by the adorners when their grid changes size: rotation stays about the centre and
        /// the frame follows.
        /// </summary>
        protected new void SizeChanged(double width, double height)
        {
            _rotate.CenterX = width / 2;
            _rotate.CenterY = height / 2;

            if (_frame != null)
            {
                _frame.SizeChanged(width, height);
            }
        }

        protected virtual void AddAdornerFrame(UIElement frame)
        {
        }

        protected virtual void RemoveAdornerFrame(UIElement frame)
        {
        }

        #region Drag handling

        private bool IsAllowed(DragData data)
        {
            switch (data.DragType)
            {
                case DragType.Size:
                    return CanSize;
                case DragType.Rotate:
                    return CanRotate;
                default:
                    return CanMove;
            }
        }

        private void thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            DragData data = _thumbData[(Thumb)sender];

            if (!IsAllowed(data))
            {
                return;
            }

            _drag = data;
            _dragStartAngle = _rotate.Angle;

            // The pointer starts on the thumb's handle: the corner or edge the data names, or the
            // pressed point of the move thumb, which covers the whole adorner.
            switch (data.DragType)
            {
                case DragType.Size:
                    _pointer = ToHost(data.WidthChange == 0 ? Width / 2 : (data.HSignInverse > 0 ? Width : 0),
                        data.HeightChange == 0 ? Height / 2 : (data.VSign > 0 ? 0 : Height));
                    break;
                case DragType.Rotate:
                    _pointer = ToHost(Width / 2 - data.RotateIsLeft * Width / 2, Height / 2 - data.RotateIsTop * Height / 2);
                    break;
                default:
                    _pointer = ToHost(e.HorizontalOffset, e.VerticalOffset);
                    break;
            }
            _dragStartPointer = _pointer;

            if (_cursor != null)
            {
                _cursor.Show(data.DragType == DragType.Size ? CursorType.Size : (data.DragType == DragType.Rotate ? CursorType.Rotate : CursorType.Move));
                _cursor.SetAngle(data.CursorAngle + _rotate.Angle);
                _cursor.SetPos(_pointer.X, _pointer.Y);
            }

            if (OperationStarted != null)
            {
                OperationStarted();
            }
        }

        private void thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (_drag == null || !IsAllowed(_drag))
            {
                return;
            }

            // The change comes in the adorner's own (rotated) axes; the host sees it turned by the angle.
            double radians = _rotate.Angle * Math.PI / 180;
            double hostX = e.HorizontalChange * Math.Cos(radians) - e.VerticalChange * Math.Sin(radians);
            double hostY = e.HorizontalChange * Math.Sin(radians) + e.VerticalChange * Math.Cos(radians);
            _pointer = new Point(_pointer.X + hostX, _pointer.Y + hostY);

            switch (_drag.DragType)
            {
                case DragType.Move:
                    X += hostX;
                    Y += hostY;
                    break;

                case DragType.Rotate:
                    Point center = ToHost(Width / 2, Height / 2);
                    double startAngle = Math.Atan2(_dragStartPointer.Y - center.Y, _dragStartPointer.X - center.X);
                    double angle = Math.Atan2(_pointer.Y - center.Y, _pointer.X - center.X);
                    _rotate.Angle = _dragStartAngle + (angle - startAngle) * 180 / Math.PI;
                    break;

                case DragType.Size:
                    Resize(_drag.WidthChange * e.HorizontalChange, _drag.HeightChange * e.VerticalChange);
                    break;
            }

            if (_cursor != null)
            {
                _cursor.SetAngle(_drag.CursorAngle + _rotate.Angle);
                _cursor.SetPos(_pointer.X, _pointer.Y);
            }

            if (Updated != null)
            {
                Updated();
            }
        }

        private void thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_drag == null)
            {
                return;
            }

            _drag = null;

            if (OperationCompleted != null)
            {
                OperationCompleted();
            }
        }

        /// <summary>
        /// Grows the adorner by the given amounts, keeping the corner or edge opposite the dragged
        /// thumb where it is on the host.
        /// </summary>
        private void Resize(double widthChange, double heightChange)
        {
            double width = Math.Max(0, Width + widthChange);
            double height = Math.Max(0, Height + heightChange);

            if (_isAspectLocked)
            {
                if (_drag.HeightChange == 0 || (_drag.WidthChange != 0 && Math.Abs(widthChange) >= Math.Abs(heightChange) * _aspectRatio))
                {
                    height = width / _aspectRatio;
                }
                else
                {
                    width = height * _aspectRatio;
                }
            }

            // The anchor is the opposite side: HSignInverse > 0 drags the right side, VSign > 0 the top.
            double anchorX = _drag.HSignInverse > 0 ? 0 : 1;
            double anchorY = _drag.VSign > 0 ? 1 : 0;
            Point anchor = ToHost(anchorX * Width, anchorY * Height);

            Width = width;
            Height = height;
            _rotate.CenterX = width / 2;
            _rotate.CenterY = height / 2;

            Point moved = ToHost(anchorX * width, anchorY * height);
            X += anchor.X - moved.X;
            Y += anchor.Y - moved.Y;
        }

        /// <summary>
        /// A point of the adorner (unrotated, from its top left) in host coordinates.
        /// </summary>
        private Point ToHost(double x, double y)
        {
            double radians = _rotate.Angle * Math.PI / 180;
            double dx = x - Width / 2;
            double dy = y - Height / 2;
            return new Point(X + Width / 2 + dx * Math.Cos(radians) - dy * Math.Sin(radians),
                Y + Height / 2 + dx * Math.Sin(radians) + dy * Math.Cos(radians));
        }

        #endregion
    }
}
