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
            return SpatialFilterHelper.Overlay(lum + (r - lum) / 2, texture) << 16 | SpatialFilterHelper.Overlay(lum + (g - lum) / 2, texture) << 8
                | SpatialFilterHelper.Overlay(lum + (b - lum) / 2, texture);
        }
    }
}
