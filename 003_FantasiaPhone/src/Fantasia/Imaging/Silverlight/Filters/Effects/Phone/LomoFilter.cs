namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// The toy camera look: strong contrast and saturation and corners that fall off into dark.
    /// </summary>
    public class LomoFilter : ColorEffectFilter
    {
        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int lum = Luminance(r, g, b);
            double d = DistanceFrom(x, y, 0.5, 0.5);
            double light = 1 - 0.75 * d * d;
            return Rgb(Tone(lum + (r - lum) * 1.5) * light, Tone(lum + (g - lum) * 1.5) * light, Tone(lum + (b - lum) * 1.5) * light);
        }

        private static double Tone(double v)
        {
            return (v - 128) * 1.4 + 128;
        }
    }
}
