namespace Fantasia.Brushes
{
    /// <summary>
    /// Plain faces take the values below 10. A bitmap tip is Bitmap | index, where index is the
    /// tip number (0..13); SmudgeBrush is the same flag under the name the face picker uses.
    /// </summary>
    public enum BrushFaceType
    {
        Radial = 0,
        Rectangle = 1,
        Bitmap = 0x2000,
        SmudgeBrush = Bitmap
    }
}
