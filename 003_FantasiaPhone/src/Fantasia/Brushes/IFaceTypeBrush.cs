namespace Fantasia.Brushes
{
    public interface IFaceTypeBrush
    {
        BrushFaceType FaceType { get; set; }

        /// <summary>
        /// Per-face settings remembered for this brush.
        /// </summary>
        FantasiaPhone.BrushSettings Settings { get; set; }
    }
}
