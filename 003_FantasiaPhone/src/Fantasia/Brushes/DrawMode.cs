namespace Fantasia.Brushes
{
    /// <summary>
    /// PaintBrush tests DrawMode == 0 for direct painting, so RoundDown must stay 0.
    /// </summary>
    public enum DrawMode
    {
        RoundDown = 0,
        OpacityAdd,
        OpacityBlendUp,
        Highlight,
        Light,
        Hdr
    }
}
