/*
 * Tracks one selection of three kinds: none, a clipping geometry, or an opacity-mask bitmap whose
 * painted area is described by a nullable bounding rect. GetBoundingRect reads whichever source
 * Type names. SwitchToOpacityMaskSelection creates or reuses the mask, AddRectToOpacityMaskBounds
 * grows its bounds as it is painted, and InvertOpacityMask and Clear rewrite it. Changed is raised
 * when Type changes, when a new mask is made, on inversion and on every Clear;
 * AddRectToOpacityMaskBounds does not raise it.
 */
using System.Windows;
using Fantasia.Imaging;
using Fantasia.Imaging.Silverlight;
using System.Windows.Media;
using Fantasia.Imaging.Silverlight.Utilities;
using System;
using Fantasia.Brushes;

namespace Fantasia
{
    public class Selection
    {
        public SelectionType Type;
        /// <summary>
        /// Only read when Type is Geometry.
        /// </summary>
        public Geometry Clip;

        /// <summary>
        /// Null means nothing has been painted into the mask. Otherwise it holds the added rects
        /// merged together.
        /// </summary>
        private Rect? _opacityMaskBounds;

        public SilverlightBitmap OpacityMask;
        /// <summary>
        /// Created once and pointed at each new mask bitmap, so holders of this brush see a
        /// replacement mask.
        /// </summary>
        public ImageBrush OpacityMaskBrush = new ImageBrush();

        /// <summary>
        /// Set to (0, 0, width, height) whenever a mask bitmap is created. It clips later bounds
        /// and becomes the bounds after inversion.
        /// </summary>
        private Rect _opacityMaskTotalRect;


        public event SelectionChangedHandler Changed;
        public delegate void SelectionChangedHandler();


        /// <summary>
        /// Returns null both for no selection and for an opacity mask with nothing painted.
        /// </summary>
        public Rect? GetBoundingRect()
        {
            switch (Type)
            {
                case SelectionType.None:
                    return null;
                case SelectionType.Geometry:
                    return Clip.Bounds;
                case SelectionType.OpacityMask:
                    return _opacityMaskBounds;
                default:
                    throw new InvalidOperationException("Unknown selection type: " + Type);
            }
        }

        public bool IsEmpty
        {
            get { return (Type == SelectionType.None); }
        }


        /// <summary>
        /// The mask bitmap is kept, only wiped, so a later switch at the same size reuses it.
        /// Changed fires even if the selection was already None.
        /// </summary>
        public void Clear()
        {
            // Reset the opacity mask to all transparent:
            if (Type == SelectionType.OpacityMask)
            {
                DrawingHelper.Fill(OpacityMask, BrushStore.SELECTION_COLOR_ZERO_ALPHA);
                _opacityMaskBounds = null; // signifies an empty mask
            }

            Type = SelectionType.None;
            InvokeSelectionChanged();
        }


        // Must be in physical coordinates:
        public void AddRectToOpacityMaskBounds(Rect rect)
        {
            // The first rect is stored as given; only later unions are clipped to the whole mask.
            // For example, with a 100x100 mask, (90,90,20,20) then (0,0,10,10) unions to
            // (0,0,110,110) and is clipped to (0,0,100,100).
            if (_opacityMaskBounds == null)
            {
                _opacityMaskBounds = rect;
                return;
            }

            var bounds = _opacityMaskBounds.Value;
            bounds.Union(rect);
            bounds.Intersect(_opacityMaskTotalRect); // make sure it's a valid mask position
            _opacityMaskBounds = bounds;
        }


        public void InvertOpacityMask()
        {
            if (Type != SelectionType.OpacityMask)
                return;

            // Only the alpha channel is flipped, so cleared areas become selected and painted ones
            // unselected; as the cleared areas can lie anywhere, the bounds become the whole mask.
            Utilities.GenericHelper.InvertAlpha(OpacityMask);
            _opacityMaskBounds = _opacityMaskTotalRect;
            InvokeSelectionChanged();
        }


        public void SwitchToOpacityMaskSelection(int width, int height)
        {
            // A mask of the same size is reused with its current pixels and bounds. Changed fires
            // only if the type actually changes.
            if (OpacityMask != null && OpacityMask.Width == width && OpacityMask.Height == height)
            {
                if (Type != SelectionType.OpacityMask)
                {
                    Type = SelectionType.OpacityMask;
                    InvokeSelectionChanged();
                }
                return;
            }

            // Any other size, or no mask yet, allocates a fresh bitmap, so the old mask's contents
            // are dropped.
            _opacityMaskTotalRect = new Rect(0, 0, width, height);

            OpacityMask = new SilverlightBitmap(width, height);
            DrawingHelper.Fill(OpacityMask, BrushStore.SELECTION_COLOR_ZERO_ALPHA); // initialise to all transparent
            _opacityMaskBounds = null; // the new mask is empty
            OpacityMaskBrush.ImageSource = OpacityMask.Bitmap;
            Type = SelectionType.OpacityMask;

            InvokeSelectionChanged();
        }

        private void InvokeSelectionChanged()
        {
            if (Changed != null)
                Changed();
        }
    }
}
