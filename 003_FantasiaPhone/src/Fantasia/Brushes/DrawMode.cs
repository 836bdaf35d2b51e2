namespace Fantasia.Brushes
{
    /// <summary>
    /// PaintBrush tests DrawMode == RoundDown for direct painting.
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
