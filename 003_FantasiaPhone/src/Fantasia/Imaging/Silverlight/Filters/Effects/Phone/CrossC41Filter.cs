using System;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Cross processing, as slide film developed in negative (C-41) chemistry: steep red and green
    /// curves, a flat blue one lifted in the shadows and held down in the highlights, so shadows
    /// turn blue and highlights yellow.
    /// </summary>
    public class CrossC41Filter : ColorEffectFilter
    {
        private readonly int[] _red = new int[256];
        private readonly int[] _green = new int[256];
        private readonly int[] _blue = new int[256];

        public CrossC41Filter()
        {
            for (int v = 0; v < 256; v++)
            {
                double t = v / 255.0;
                double s = t * t * (3 - 2 * t);
                _red[v] = Clamp((int)(255 * (t + 0.6 * (s - t))));
                _green[v] = Clamp((int)(255 * (t + 0.4 * (s - t)) + 5));
                _blue[v] = Clamp((int)(50 + t * 150));
            }
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            return _red[r] << 16 | _green[g] << 8 | _blue[b];
        }
    }
}
