namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Simulated high dynamic range: the lighting of each area (the lightness blurred over a
    /// twentieth of the picture) is flattened toward mid grey while the detail on it is
    /// strengthened, so shadows open, highlights calm down and local contrast grows.
    /// </summary>
    public class SimulatedHdrFilter : ColorEffectFilter
    {
        private int[] _lighting;

        public SimulatedHdrFilter()
        {
            Detail = 1.6;
            Flatten = 0.5;
        }

        public double Detail { get; set; }
        public double Flatten { get; set; }

        protected override void Prepare(int[] source)
        {
            _lighting = BlurredLuminance(source, System.Math.Max(2, System.Math.Max(Width, Height) / 20));
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int lighting = _lighting[y * Width + x];
            int lum = Luminance(r, g, b);
            double target = lighting + (128 - lighting) * Flatten + (lum - lighting) * Detail;
            double shift = target - lum;
            return Rgb(r + shift + (r - lum) * 0.2, g + shift + (g - lum) * 0.2, b + shift + (b - lum) * 0.2);
        }
    }
}
