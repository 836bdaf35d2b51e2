/*
 * Builds the same kind of per-thumb drag configuration (eight sizing, four rotate and one move
 * entry) and passes it with the translate and rotate transforms to the base Init. Each thumb can
 * be added only once, since Dictionary.Add throws on a duplicate key. On every grid resize, the
 * handler first stretches the move thumb over the whole control and the four edge thumbs along
 * their edges. It then reports the control's Width and Height to the base SizeChanged. Frames
 * passed to the two overrides go to the start of the grid's child list or are removed from it.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Adorners;

#endregion

namespace Adorners
{
    /// <summary>
    /// Adorner control
    /// </summary>
    public partial class AdornerPhone : AdornerBase
    {
        #region Constructors

        /// <summary>
        /// Initialize a new instance of the class
        /// </summary>
        public AdornerPhone()
        {
            // Required to initialize variables
            InitializeComponent();

            // Configure thumb data
            var thumbData = new Dictionary<Thumb, DragData>();


            // Resize
            thumbData.Add(resize00, new DragData
            {
                CursorAngle = 45,
                DragType = DragType.Size,
                WidthChange = -1,
                HeightChange = -1,
                HSignInverse = -1,
                VSign = 1,
            });

            // For the four thumbs from resize00 to resize11, HSignInverse always equals
            // WidthChange and VSign always equals minus HeightChange.
            thumbData.Add(resize10, new DragData
            {
                CursorAngle = 135,
                DragType = DragType.Size,
                WidthChange = 1,
                HeightChange = -1,
                HSignInverse = 1,
                VSign = 1,
            });

            thumbData.Add(resize01, new DragData
            {
                CursorAngle = 135,
                DragType = DragType.Size,
                WidthChange = -1,
                HeightChange = 1,
                HSignInverse = -1,
                VSign = -1,
            });

            thumbData.Add(resize11, new DragData
            {
                CursorAngle = 45,
                DragType = DragType.Size,
                WidthChange = 1,
                HeightChange = 1,
                HSignInverse = 1,
                VSign = -1,
            });

            // Top and bottom leave WidthChange at 0, so their HSignInverse tracks HeightChange
            // instead.
            thumbData.Add(resizeTop, new DragData
            {
                CursorAngle = 90,
                DragType = DragType.Size,
                WidthChange = 0,
                HeightChange = -1,
                HSignInverse = -1,
                VSign = 1,
            });

            thumbData.Add(resizeBottom, new DragData
            {
                CursorAngle = 90,
                DragType = DragType.Size,
                WidthChange = 0,
                HeightChange = 1,
                HSignInverse = 1,
                VSign = -1,
            });

            // Left and right leave HeightChange at 0, and their VSign is minus WidthChange.
            thumbData.Add(resizeLeft, new DragData
            {
                CursorAngle = 0,
                DragType = DragType.Size,
                WidthChange = -1,
                HeightChange = 0,
                HSignInverse = -1,
                VSign = 1,
            });

            thumbData.Add(resizeRight, new DragData
            {
                CursorAngle = 0,
                DragType = DragType.Size,
                WidthChange = 1,
                HeightChange = 0,
                HSignInverse = 1,
                VSign = -1,
            });


            // Rotate
            thumbData.Add(rotate00, new DragData
            {
                CursorAngle = 0,
                DragType = DragType.Rotate,
                RotateIsLeft = 1,
                RotateIsTop = 1,
            });

            // Rotate entries set no sizing factors; only RotateIsLeft and RotateIsTop, each 1 or
            // -1, tell the four corners apart.
            thumbData.Add(rotate10, new DragData
            {
                CursorAngle = 90,
                DragType = DragType.Rotate,
                RotateIsLeft = -1,
                RotateIsTop = 1,
            });

            thumbData.Add(rotate01, new DragData
            {
                CursorAngle = 270,
                DragType = DragType.Rotate,
                RotateIsLeft = 1,
                RotateIsTop = -1,
            });

            thumbData.Add(rotate11, new DragData
            {
                CursorAngle = 180,
                DragType = DragType.Rotate,
                RotateIsLeft = -1,
                RotateIsTop = -1,
            });

            // Move
            thumbData.Add(thumbMove, new DragData
            {
                CursorAngle = 0,
                DragType = DragType.Move,
            });


            // Init base
            base.Init(trTranslate, trRotate, thumbData);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The size of the grid changed
        /// </summary>
        private void gridControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Have to fix widths/height
            this.thumbMove.Width = this.Width ;
            // Together with the width above, the move thumb is given the control's full size, so
            // it spans the whole adorner.
            this.thumbMove.Height = this.Height;
            // Only the long side of each edge thumb is stretched: top and bottom get the full
            // width, left and right the full height. Their thickness is left as it was.
            this.resizeTop.Width = this.Width;
            this.resizeBottom.Width = this.Width;
            this.resizeLeft.Height = this.Height;
            // All thumb sizes are updated before the base hears of the new size.
            this.resizeRight.Height = this.Height;

            // Call sizechanged on the base
            SizeChanged(this.Width, this.Height);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Add a frame to the container
        /// </summary>
        protected override void AddAdornerFrame(UIElement frame)
        {
            // Index 0 places the frame before all existing children, so at equal Z-index it is
            // drawn beneath them.
            this.gridControl.Children.Insert(0, frame);
        }

        /// <summary>
        /// Remove a frame from the container
        /// </summary>
        protected override void RemoveAdornerFrame(UIElement frame)
        {
            // Removing a frame that is not a child leaves the grid as it is.
            this.gridControl.Children.Remove(frame);
        }

        #endregion
    }
}
