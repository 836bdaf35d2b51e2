/*
 * A plain data record for one undo/redo entry. It holds pixel and opacity-mask diffs with optional
 * shared base arrays, an opacity stop-gap value with its validity flag, X and Y displacement
 * arrays, and an original eraser bitmap. It also records dimensions and an approximate byte size.
 * It has no behaviour, and all its fields are public and default to null, false, or the values
 * shown.
 */
using FantasiaPhone;
using System.Windows;
using Fantasia.Brushes;
using Fantasia.Imaging;
using Fantasia;
using Fantasia.Imaging.Silverlight;

namespace Fantasia
{
    public class HistoryItem
    {
        public bool CanUndoPastHere = true;

        public bool SizeFactored_Shared_CurrentUndoRedo_BaseArray_Pixels = false;
        public bool SizeFactored_Shared_CurrentUndoRedo_BaseArray_OpacityMask = false;
        public bool SizeFactored_EraserOriginal = false;
        public string Title = "Operation";
        public DiffArray Pixels = null;

        public int[] Shared_CurrentUndoRedo_BaseArray_Pixels = null;

        public DiffArrayByte OpacityMaskIfAny = null;
        public byte[] Shared_CurrentUndoRedo_BaseArray_OpacityMask = null;
        public byte OpacityMaskIfStopGap = 255;
        public bool IsOpacityMaskStopGapValid = false;

        public int[] DispXIfAny = null;
        public int[] DispYIfAny = null;
        public SilverlightBitmap EraserOriginal = null;

        public int Width;
        public int Height;

        public int ApproximateSizeBytes;
    }
}
