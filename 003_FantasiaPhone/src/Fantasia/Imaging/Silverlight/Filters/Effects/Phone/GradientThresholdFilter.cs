namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Posterises by the gradient's stops: a pixel takes the colour of the last stop at or below
    /// its luminance (the first stop below all of them), so only the stops' colours remain.
    /// </summary>
    public class GradientThresholdFilter : GradientEffectFilter
    {
        public GradientThresholdFilter()
            : base(Stop(0, 30, 30, 80), Stop(0.35f, 200, 60, 60), Stop(0.7f, 250, 220, 150))
        {
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            float lum = Luminance(r, g, b) / 255f;
            int step = 0;
            while (step + 1 < Stops.Length && Stops[step + 1].Offset <= lum)
            {
                step++;
            }
            var c = Stops.Length == 0 ? default(System.Windows.Media.Color) : Stops[step].Color;
            return c.R << 16 | c.G << 8 | c.B;
        }
    }
}
