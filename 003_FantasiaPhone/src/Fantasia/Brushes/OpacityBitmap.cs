namespace Fantasia.Brushes
{
    /// <summary>
    /// An 8-bit coverage map, row by row, Width * Height bytes; the source of bitmap brush tips.
    /// </summary>
    public class OpacityBitmap
    {
        public int Width;
        public int Height;
        public byte[] Data;
    }
}
