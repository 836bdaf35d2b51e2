namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Glowing lines on black: every pixel shows its own colour at full brightness, scaled by
    /// Gain times the strength of the edge there, so even areas go black and outlines light up.
    /// </summary>
    public class NeonFilter : SilverlightFilter
    {
        public NeonFilter()
        {
            Gain = 3;
        }

        public double Gain { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int[] edges = SpatialFilterHelper.Edges(source, Width, Height);
            for (int i = 0; i < source.Length; i++)
            {
                int p = source[i];
                int a = (p >> 24) & 0xff;
                int r = (p >> 16) & 0xff;
                int g = (p >> 8) & 0xff;
                int b = p & 0xff;
                int max = r > g ? (r > b ? r : b) : (g > b ? g : b);
                int light = SpatialFilterHelper.Clamp((int)(edges[i] * Gain), 255);
                if (max == 0)
                {
                    // Black has no colour of its own: it glows white.
                    r = g = b = max = 1;
                }
                target[i] = SpatialFilterHelper.Pack(a, r * light / max * a / 255, g * light / max * a / 255, b * light / max * a / 255);
            }
        }
    }
}
