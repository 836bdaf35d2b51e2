namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// The portrait film look: low, soft contrast with lifted shadows and softened highlights,
    /// colours a little quieter and a touch warmer.
    /// </summary>
    public class PortaFilter : ColorEffectFilter
    {
        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int lum = Luminance(r, g, b);
            double l = 20 + lum * 0.85;
            return Rgb(l + (r - lum) * 0.8 + 6, l + (g - lum) * 0.8 + 2, l + (b - lum) * 0.8 - 6);
        }
    }
}
