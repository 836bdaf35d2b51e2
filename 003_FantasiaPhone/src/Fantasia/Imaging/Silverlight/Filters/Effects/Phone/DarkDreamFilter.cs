namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A dark, dreamy look: a blurred copy of the picture is multiplied over it by Strength, so
    /// shadows spread softly into their surroundings and nothing gets lighter.
    /// </summary>
    public class DarkDreamFilter : SilverlightFilter
    {
        public DarkDreamFilter()
        {
            Radius = 8;
            Strength = 0.8;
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
                r -= r * ((255 - ((q >> 16) & 0xff)) * strength >> 8) / 255;
                g -= g * ((255 - ((q >> 8) & 0xff)) * strength >> 8) / 255;
                b -= b * ((255 - (q & 0xff)) * strength >> 8) / 255;
                target[i] = SpatialFilterHelper.Pack((p >> 24) & 0xff, r, g, b);
            }
        }
    }
}
