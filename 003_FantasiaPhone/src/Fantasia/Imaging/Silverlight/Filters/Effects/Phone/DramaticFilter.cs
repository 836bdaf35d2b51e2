namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Dramatic light: a steep S-curve on the lightness with colours held back, so shadows go
    /// deep and highlights bright around mid grey.
    /// </summary>
    public class DramaticFilter : ColorEffectFilter
    {
        private readonly double[] _curve = new double[256];

        public DramaticFilter()
        {
            for (int v = 0; v < 256; v++)
            {
                double t = v / 255.0;
                double s = t * t * (3 - 2 * t);
                _curve[v] = 255 * (s * s * (3 - 2 * s));
            }
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int lum = Luminance(r, g, b);
            double shift = _curve[lum] - lum;
            return Rgb(lum + (r - lum) * 0.7 + shift, lum + (g - lum) * 0.7 + shift, lum + (b - lum) * 0.7 + shift);
        }
    }
}
