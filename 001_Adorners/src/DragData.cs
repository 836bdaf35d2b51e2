namespace Adorners
{
    /// <summary>
    /// What a drag of one thumb does to the adorner.
    /// </summary>
    public class DragData
    {
        public DragType DragType;

        /// <summary>
        /// Angle of the cursor shown for the drag, added to the adorner's angle.
        /// </summary>
        public double CursorAngle;

        /// <summary>
        /// Size drags: +1 or -1 where the width or height follows the pointer, 0 where it stays.
        /// </summary>
        public int WidthChange;
        public int HeightChange;

        /// <summary>
        /// Size drags: +1 when the right side moves, -1 when the left side does.
        /// </summary>
        public int HSignInverse;

        /// <summary>
        /// Size drags: +1 when the top side moves, -1 when the bottom side does.
        /// </summary>
        public int VSign;

        /// <summary>
        /// Rotate drags: the handle's corner, +1 for left or top, -1 for right or bottom, 0 for the middle.
        /// </summary>
        public int RotateIsLeft;
        public int RotateIsTop;
    }
}
