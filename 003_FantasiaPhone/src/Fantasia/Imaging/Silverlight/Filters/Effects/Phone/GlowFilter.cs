namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A soft glow: a blurred copy of the picture, weakened by Strength, is screened over it, so
    /// light parts shine into their surroundings and nothing gets darker.
    /// </summary>
    public class GlowFilter : SilverlightFilter
    {
        public GlowFilter()
        {
            Radius = 8;
            Strength = 0.6;
        }

        public int Radius { get; set; }

        /// <summary>
        /// 0 leaves the picture as it is.
        /// </summary>
        public double Strength { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int[] blurred = new int[source.Length];
            SpatialFilterHelper.Blur(source, blurred, Width, Height, Radius);
            int strength = (int)(Strength * 256);
            for (int i = 0; i < source.Length; i++)
            {
                int p = source[i];
                int q = blurred[i];
                int r = (p >> 16) & 0xff;
                int g = (p >> 8) & 0xff;
                int b = p & 0xff;
                int a = (p >> 24) & 0xff;
                r += (((q >> 16) & 0xff) * strength >> 8) * (a - r) / 255;
                g += (((q >> 8) & 0xff) * strength >> 8) * (a - g) / 255;
                b += ((q & 0xff) * strength >> 8) * (a - b) / 255;
                target[i] = SpatialFilterHelper.Pack(a, r, g, b);
            }
        }
    }
}
