namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Darkens the picture toward its corners (toward white instead when White is set); the
    /// middle stays as it is. Strength is how far the corners go (0..1).
    /// </summary>
    public class VignetteFilter : ColorEffectFilter
    {
        public VignetteFilter()
        {
            Strength = 0.8;
        }

        public double Strength { get; set; }
        public bool White { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            double t = (DistanceFrom(x, y, 0.5, 0.5) - 0.4) / 0.6;
            if (t <= 0)
            {
                return r << 16 | g << 8 | b;
            }
            double k = Strength * (t > 1 ? 1 : t * t * (3 - 2 * t));
            double toward = White ? 255 : 0;
            return Rgb(r + (toward - r) * k, g + (toward - g) * k, b + (toward - b) * k);
        }
    }
}
