/*
 * Text adorner that works like the sticker adorner, with the same size, rotate and move thumbs set
 * up through Init. It adds edit, orient and delete controls that only raise events. A move drag
 * that barely moves counts as a tap and raises EditText. CanOrient shows or hides the orient
 * control.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Adorners
{
    public partial class TextAdornerPhone : AdornerBase
    {
        /// <summary>
        /// Largest movement, in whole units per axis, below which a move drag is treated as a tap
        /// rather than a drag.
        /// </summary>
        private const int HoldDelta = 12;

        public event ActionHandler Orient;
        public event ActionHandler Edit;
        public event ActionHandler EditText;
        public event ActionHandler Delete;

        private bool _canOrient;

        public TextAdornerPhone()
        {
            InitializeComponent();

            Dictionary<Thumb, DragData> dragData = new Dictionary<Thumb, DragData>();

            dragData.Add(thumbSize, new DragData { CursorAngle = 135, DragType = DragType.Size, WidthChange = +1, HeightChange = -1, HSignInverse = +1, VSign = +1 });
            dragData.Add(thumbRotate, new DragData { CursorAngle = 0, DragType = DragType.Rotate, RotateIsLeft = +1, RotateIsTop = +1 });
            dragData.Add(thumbMove, new DragData { CursorAngle = 0, DragType = DragType.Move });
            Init(trTranslate, trRotate, dragData);
        }

        #region AdornerBase overrides

        protected override void AddAdornerFrame(UIElement frame)
        {
            // Index 0 keeps the frame below the grid's other children in drawing order.
            gridControl.Children.Insert(0, frame);
        }

        protected override void RemoveAdornerFrame(UIElement frame)
        {
            gridControl.Children.Remove(frame);
        }
        #endregion

        private void gridControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Reports the adorner's Width and Height, not the sizes in the event arguments.
            SizeChanged(Width, Height);
        }

        private void thumbEdit_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Edit != null)
            {
                Edit();
            }
        }

        private void thumbOrient_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Orient != null)
            {
                Orient();
            }
        }

        private void thumbDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Delete != null)
            {
                Delete();
            }
        }

        public bool CanOrient
        {
            get { return _canOrient; }
            set
            {
                // Setting the current value again does nothing, so the visibilities are only
                // written on a real change.
                if (_canOrient == value)
                    return;
                _canOrient = value;

                if (_canOrient)
                {
                    imgOrient.Visibility = Visibility.Visible;
                    thumbOrient.Visibility = Visibility.Visible;
                }
                else
                {
                    // Collapsed hides both the icon and its thumb and also removes them from
                    // layout, so the hidden orient control takes no space and cannot be hit.
                    imgOrient.Visibility = Visibility.Collapsed;
                    thumbOrient.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void thumbMove_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The cast truncates toward zero, so a change of 11.9 becomes 11 and still counts as a
            // tap.
            int horzDelta = (int)e.HorizontalChange;
            int vertDelta = (int)e.VerticalChange;

            if (horzDelta < 0)
                horzDelta = -horzDelta;

            if (vertDelta < 0)
                vertDelta = -vertDelta;

            // Both axes must stay under HoldDelta. A drag ending at (-5, 8) gives 5 and 8 and
            // raises EditText, while (15, 0) fails on the horizontal axis and is treated as a real
            // move.
            if (horzDelta < HoldDelta && vertDelta < HoldDelta)
            {
                if (EditText != null)
                {
                    EditText();
                }
            }
        }
    }
}
