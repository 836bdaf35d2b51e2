using Fantasia.Brushes;

namespace FantasiaPhone
{
    /// <summary>
    /// One bitmap brush tip.
    /// </summary>
    public class BrushTip
    {
        public OpacityBitmap Face;
    }
}
