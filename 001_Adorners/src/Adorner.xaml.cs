/*
 * Builds a drag configuration for every thumb of the template and hands it, with the trTranslate
 * and trRotate transforms, to the base class through Init. Eight thumbs get sizing entries, four
 * get rotate entries and one gets a move entry. Resize and rotate entries carry signed factors of
 * 1, -1 or 0 and a cursor angle, while the move entry sets only a type. A grid resize forwards the
 * control's own Width and Height, not the event's new size, to the base SizeChanged. The two
 * overrides put frames into the grid and take them out again.
 */
#region Using Directives

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Adorners;

#endregion

namespace Adorners
{
    /// <summary>
    /// Adorner control
    /// </summary>
    public partial class Adorner : AdornerBase
    {
        #region Constructors

        /// <summary>
        /// Initialize a new instance of the class
        /// </summary>
        public Adorner()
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

            // Only the horizontal factors differ from resize00: WidthChange and HSignInverse flip
            // to 1, and the cursor angle moves from 45 to 135.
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

            // Both change factors are 1 here; in all four entries of this first group VSign is the
            // negative of HeightChange.
            thumbData.Add(resize11, new DragData
            {
                CursorAngle = 45,
                DragType = DragType.Size,
                WidthChange = 1,
                HeightChange = 1,
                HSignInverse = 1,
                VSign = -1,
            });

            // With WidthChange 0, HSignInverse follows HeightChange for this pair, whereas in the
            // four entries above it equals WidthChange.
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

            // HeightChange is 0 for this pair, so VSign is the negative of WidthChange instead of
            // HeightChange.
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
            thumbData.Add(rotate00, new DragData {
                CursorAngle = 0,
                DragType = DragType.Rotate,
                RotateIsLeft = 1,
                RotateIsTop = 1,
            });

            // RotateIsLeft and RotateIsTop are each 1 or -1, and the four rotate entries cover all
            // four sign combinations. Going 00, 10, 11, 01, their cursor angles step 0, 90, 180,
            // 270.
            thumbData.Add(rotate10, new DragData {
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
            // Inserting at index 0 instead of appending makes the frame the first child. At equal
            // Z-index it is therefore drawn beneath every other child of the grid.
            this.gridControl.Children.Insert(0, frame);
        }

        /// <summary>
        /// Remove a frame from the container
        /// </summary>
        protected override void RemoveAdornerFrame(UIElement frame)
        {
            // If frame is not a child of the grid, the collection is left unchanged.
            this.gridControl.Children.Remove(frame);
        }

        #endregion
    }
}
