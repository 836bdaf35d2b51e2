using Fantasia.Imaging.Silverlight.Particles;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A worn, dirty surface over the picture: colours are drained and a blotchy stained texture
    /// (fractal noise at the scale of the picture) is laid on in overlay blend, darkening and
    /// lightening in patches.
    /// </summary>
    public class OverlayGrungeFilter : ColorEffectFilter
    {
        private PerlinNoiseGenerator _noise;
        private float _scale;

        protected override void Prepare(int[] source)
        {
            _scale = 256f / System.Math.Max(Width, Height);
            _noise = new PerlinNoiseGenerator(1, 1 / 24f, 0.55f, 4, 0.5f);
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int texture = Clamp((int)(128 + 170 * _noise.GetValue(x * _scale, y * _scale)));
            int lum = Luminance(r, g, b);
            return Overlay(lum + (r - lum) / 2, texture) << 16 | Overlay(lum + (g - lum) / 2, texture) << 8 | Overlay(lum + (b - lum) / 2, texture);
        }

        private static int Overlay(int p, int c)
        {
            return p < 128 ? 2 * p * c / 255 : 255 - 2 * (255 - p) * (255 - c) / 255;
        }
    }
}
