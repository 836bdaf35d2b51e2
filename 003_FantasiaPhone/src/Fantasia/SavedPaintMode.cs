/*
 * A plain holder for two paint modes, a recalculation handler, pixel arrays and an updated colour
 * with its channels; ReleaseResources drops only the three pixel arrays.
 */
using Fantasia.Tools;
using Fantasia.Brushes;

namespace Fantasia
{
    public class SavedPaintMode
    {
        public PaintMode PaintMode;
        public PaintMode TrackingMode;

        public ImageData.RecalcHandler RecalcBrush;

        public int[] Original;
        public int[] Updated;
        public int[] UpdatedColorMap;
        public int UpdatedColor;
        public int UpdatedR;
        public int UpdatedG;
        public int UpdatedB;
        public int[] DispX;
        public int[] DispY;

        public void ReleaseResources()
        {
            Original = null;
            Updated = null;
            UpdatedColorMap = null;
        }
    }
}
