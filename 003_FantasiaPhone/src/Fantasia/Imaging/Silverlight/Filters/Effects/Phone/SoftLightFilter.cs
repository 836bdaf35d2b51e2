namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A soft, glowing light: a blurred copy of the picture's lightness is laid over it in soft
    /// light blend, which deepens the dark areas and brightens the light ones gently, with soft
    /// edges.
    /// </summary>
    public class SoftLightFilter : ColorEffectFilter
    {
        private int[] _glow;

        protected override void Prepare(int[] source)
        {
            _glow = BlurredLuminance(source, System.Math.Max(1, System.Math.Max(Width, Height) / 60));
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            double glow = _glow[y * Width + x] / 255.0;
            return Rgb(Blend(r, glow), Blend(g, glow), Blend(b, glow));
        }

        private static double Blend(int value, double glow)
        {
            double a = value / 255.0;
            return ((1 - 2 * glow) * a * a + 2 * glow * a) * 255;
        }
    }
}
