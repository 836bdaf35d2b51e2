/*
 * Gives every pixel the same hue and saturation while keeping its HSL lightness, which is taken
 * from the channel maximum and minimum.
 */
using Fantasia.Imaging.Silverlight.Utilities;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Gives the whole picture one hue (Hue, degrees) at Saturation (0..1), keeping each pixel's
    /// lightness.
    /// </summary>
    public class ColorizeFilter : ColorEffectFilter
    {
        public ColorizeFilter()
        {
            Hue = 200;
            Saturation = 0.5f;
        }

        public float Hue { get; set; }
        public float Saturation { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int max = r > g ? (r > b ? r : b) : (g > b ? g : b);
            int min = r < g ? (r < b ? r : b) : (g < b ? g : b);
            float l = (max + min) / 510f;
            // Chroma falls to zero at both ends of lightness, so black stays black and white stays
            // white whatever the Hue.
            float c = (1 - System.Math.Abs(2 * l - 1)) * Saturation;
            int hr, hg, hb;
            ColorHelper.HueToColor(Hue, out hr, out hg, out hb);
            // m is the lowest channel value; the hue colour from ColorHelper is scaled by c and
            // added on top of it.
            float m = (l - c / 2) * 255;
            return Rgb(m + hr * c, m + hg * c, m + hb * c);
        }
    }
}
