namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Solarisation: every channel value at or above Threshold is inverted, as when a print is
    /// flashed with light while it develops.
    /// </summary>
    public class SolarizeFilter : ColorEffectFilter
    {
        public SolarizeFilter()
        {
            Threshold = 128;
        }

        public int Threshold { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            return Solarize(r) << 16 | Solarize(g) << 8 | Solarize(b);
        }

        private int Solarize(int v)
        {
            return v >= Threshold ? 255 - v : v;
        }
    }
}
