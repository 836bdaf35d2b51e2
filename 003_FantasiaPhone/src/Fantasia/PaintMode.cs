namespace Fantasia
{
    /// <summary>
    /// How strokes reach the image. Direct is 0, so a new ImageData paints directly.
    /// </summary>
    public enum PaintMode
    {
        Direct = 0,
        OpacityLayer,
        Mold
    }
}
