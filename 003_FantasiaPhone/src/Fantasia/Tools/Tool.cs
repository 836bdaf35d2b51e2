/*
 * Base for tools: it holds the cursor, the image and a pressed flag, and keeps the cursor's look
 * across leave and enter. Selected must run before any mouse handler, since each handler uses the
 * cursor it stores. Derived tools call these base methods so that the cursor position and pressed
 * flag stay current.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Adorners;

namespace Fantasia.Tools
{
    public abstract class Tool : ITool
    {
        #region Globals

        protected ICursor _cursor;
        protected bool _isMouseDown;
        protected ImageData _image;

        #endregion

        #region Private Fields

        // This is used so that when the cursor enters, it's of the correct type.
        private CursorType _lastCursorType = CursorType.Hidden;

        #endregion

        #region Abstract Properties

        /// <summary>
        /// The cursor type each Selected call starts from.
        /// </summary>
        protected abstract CursorType CursorWhenSelected { get; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Recording the type as well as showing it lets MouseEnter restore it after MouseLeave has
        /// hidden the cursor.
        /// </summary>
        protected void SetCursor(CursorType cursorType)
        {
            _lastCursorType = cursorType;
            _cursor.Show(_lastCursorType);
        }

        #endregion

        #region Virtual Methods

        public virtual void Selected(ICursor cursor)
        {
            _cursor = cursor;
            // Only records the type. Nothing is shown until MouseEnter or SetCursor.
            _lastCursorType = CursorWhenSelected;
        }


        public virtual void MouseEnter(Point posRelativeToFrame, Point posRelativeToImage)
        {
            _cursor.Show(_lastCursorType);
            _cursor.SetPos(posRelativeToFrame.X, posRelativeToFrame.Y);
        }


        public virtual void MouseMove(Point posRelativeToFrame, Point posRelativeToImage)
        {
            _cursor.SetPos(posRelativeToFrame.X, posRelativeToFrame.Y);
        }


        public virtual void MouseLeave(Point posRelativeToFrame, Point posRelativeToImage)
        {
            // Hides the cursor but keeps _lastCursorType, so the next MouseEnter shows the same
            // type again.
            _cursor.Show(CursorType.Hidden);
        }


        public virtual void MouseLeftButtonDown(Point posRelativeToFrame, Point posRelativeToImage)
        {
            // Derived handlers check this flag to ignore moves and releases without a press.
            _isMouseDown = true;
        }


        public virtual void MouseLeftButtonUp(Point posRelativeToFrame, Point posRelativeToImage)
        {
            _isMouseDown = false;
        }


        public virtual void ColorChanged(Color newColor) { }

        public virtual void SetImage(ImageData image)
        {
            // Stored for derived tools to hand on, as BrushTool does with its brushes.
            _image = image;
        }

        public virtual void Update(float timeMsec) { }

        #endregion
    }
}
