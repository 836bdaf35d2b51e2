namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A comic drawing: the slightly smoothed colours are cut down to four values a channel (0,
    /// 85, 170, 255) and outlines are inked black where the brightness changes by more than
    /// EdgeThreshold.
    /// </summary>
    public class ComicFilter : SilverlightFilter
    {
        public ComicFilter()
        {
            EdgeThreshold = 40;
        }

        /// <summary>
        /// An edge strength 0..255.
        /// </summary>
        public int EdgeThreshold { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int[] smooth = new int[source.Length];
            SpatialFilterHelper.Blur(source, smooth, Width, Height, 1);
            int[] edges = SpatialFilterHelper.Edges(source, Width, Height);
            for (int i = 0; i < source.Length; i++)
            {
                int p = SpatialFilterHelper.Unpremultiply(smooth[i]);
                int a = (source[i] >> 24) & 0xff;
                if (edges[i] > EdgeThreshold)
                {
                    target[i] = a << 24;
                    continue;
                }
                target[i] = SpatialFilterHelper.Premultiply(a << 24 | Posterize((p >> 16) & 0xff) << 16 | Posterize((p >> 8) & 0xff) << 8 | Posterize(p & 0xff));
            }
        }

        private static int Posterize(int v)
        {
            return (v + 42) / 85 * 85;
        }
    }
}
