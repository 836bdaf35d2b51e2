namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Unsharp mask: every pixel is pushed away from the blurred picture by Amount times its
    /// difference to it, so neighbouring pixels differ more.
    /// </summary>
    public class SharpenFilter : SilverlightFilter
    {
        public SharpenFilter()
        {
            Amount = 1;
        }

        /// <summary>
        /// 0 leaves the picture as it is.
        /// </summary>
        public double Amount { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int[] blurred = new int[source.Length];
            SpatialFilterHelper.Blur(source, blurred, Width, Height, 2);
            int amount = (int)(Amount * 256);
            for (int i = 0; i < source.Length; i++)
            {
                int p = source[i];
                int q = blurred[i];
                int r = (p >> 16) & 0xff;
                int g = (p >> 8) & 0xff;
                int b = p & 0xff;
                r += (r - ((q >> 16) & 0xff)) * amount >> 8;
                g += (g - ((q >> 8) & 0xff)) * amount >> 8;
                b += (b - (q & 0xff)) * amount >> 8;
                target[i] = SpatialFilterHelper.Pack((p >> 24) & 0xff, r, g, b);
            }
        }
    }
}
