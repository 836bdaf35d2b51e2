namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A vintage print: faded (blacks lifted, whites lowered), colours muted and shifted warm,
    /// with yellow highlights and slightly darker corners.
    /// </summary>
    public class VintageFilter : ColorEffectFilter
    {
        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int lum = Luminance(r, g, b);
            double d = DistanceFrom(x, y, 0.5, 0.5);
            double light = 1 - 0.2 * d * d;
            return Rgb((30 + 0.8 * (lum + (r - lum) * 0.6) + 12) * light, (30 + 0.8 * (lum + (g - lum) * 0.6) + 4) * light,
                (30 + 0.8 * (lum + (b - lum) * 0.6) - 14) * light);
        }
    }
}
