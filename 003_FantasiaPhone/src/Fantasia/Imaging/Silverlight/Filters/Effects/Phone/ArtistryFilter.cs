namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A coloured pencil drawing: the colours are lightened toward the white paper by Lightness,
    /// and dark pencil lines are drawn over them where the brightness changes.
    /// </summary>
    public class ArtistryFilter : SilverlightFilter
    {
        public ArtistryFilter()
        {
            Lightness = 0.35;
        }

        /// <summary>
        /// 0 keeps the colours, 1 leaves white paper.
        /// </summary>
        public double Lightness { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int[] edges = SpatialFilterHelper.Edges(source, Width, Height);
            int lightness = (int)(Lightness * 256);
            for (int i = 0; i < source.Length; i++)
            {
                int p = source[i];
                int a = (p >> 24) & 0xff;
                int r = (p >> 16) & 0xff;
                int g = (p >> 8) & 0xff;
                int b = p & 0xff;
                int line = 255 - SpatialFilterHelper.Clamp(edges[i] * 2, 255);
                r = (r + ((a - r) * lightness >> 8)) * line / 255;
                g = (g + ((a - g) * lightness >> 8)) * line / 255;
                b = (b + ((a - b) * lightness >> 8)) * line / 255;
                target[i] = SpatialFilterHelper.Pack(a, r, g, b);
            }
        }
    }
}
