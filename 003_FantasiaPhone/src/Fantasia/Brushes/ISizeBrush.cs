namespace Fantasia.Brushes
{
    public interface ISizeBrush
    {
        /// <summary>
        /// The diameter in pixels
        /// </summary>
        float Size { get; set; }
    }
}
