using System;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Vibrance: dull colours are saturated much more than vivid ones (Amount, 0..1), so greys
    /// stay grey and skin and sky come alive without clipping; a light contrast curve goes with
    /// it.
    /// </summary>
    public class LifelikeColorsFilter : ColorEffectFilter
    {
        public LifelikeColorsFilter()
        {
            Amount = 0.8;
        }

        public double Amount { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int max = Math.Max(r, Math.Max(g, b));
            int min = Math.Min(r, Math.Min(g, b));
            double saturation = max == 0 ? 0 : (max - min) / (double)max;
            double factor = 1 + Amount * (1 - saturation);
            int lum = Luminance(r, g, b);
            double shift = (lum - 128) * 0.1;
            return Rgb(lum + (r - lum) * factor + shift, lum + (g - lum) * factor + shift, lum + (b - lum) * factor + shift);
        }
    }
}
