/*
 * Sticker adorner with size, rotate and move thumbs, plus flip and delete controls. The
 * constructor maps each thumb to its drag behaviour and hands that table to Init, together with
 * the translate and rotate transforms. The flip and delete controls only raise events, leaving the
 * action to subscribers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Adorners
{
    public partial class StickerAdornerPhone : AdornerBase
    {
        public event ActionHandler FlipHorizontal;
        public event ActionHandler Delete;

        public StickerAdornerPhone()
        {
            InitializeComponent();

            Dictionary<Thumb, DragData> dragData = new Dictionary<Thumb, DragData>();

            // Size drag on the top-right corner: width and height both grow, the right and top sides
            // follow the finger, so upward means larger and the bottom-left corner stays.
            dragData.Add(thumbSize, new DragData { CursorAngle = 135, DragType = DragType.Size, WidthChange = +1, HeightChange = -1, HSignInverse = +1, VSign = +1 });
            // The rotate and move thumbs keep a cursor angle of 0, so only the corner size thumb
            // gets a tilted cursor.
            dragData.Add(thumbRotate, new DragData { CursorAngle = 0, DragType = DragType.Rotate, RotateIsLeft = +1, RotateIsTop = +1});
            dragData.Add(thumbMove, new DragData { CursorAngle = 0, DragType = DragType.Move});
            Init(trTranslate, trRotate, dragData);
        }

        #region AdornerBase overrides

        protected override void AddAdornerFrame(UIElement frame)
        {
            // Inserting at index 0 makes the frame the first child, so it renders beneath the
            // thumbs and icons declared in the grid.
            gridControl.Children.Insert(0, frame);
        }

        protected override void RemoveAdornerFrame(UIElement frame)
        {
            gridControl.Children.Remove(frame);
        }
        #endregion

        private void gridControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Passes the adorner's own Width and Height, not the new size carried in the event
            // arguments.
            SizeChanged(Width, Height);
        }

        private void thumbFlip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The null check skips the call when nobody has subscribed, which would otherwise
            // throw.
            if (FlipHorizontal != null)
            {
                FlipHorizontal();
            }
        }

        private void thumbDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Delete != null)
            {
                Delete();
            }
        }
    }
}
