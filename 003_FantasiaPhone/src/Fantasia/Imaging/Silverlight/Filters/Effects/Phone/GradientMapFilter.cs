namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Maps each pixel's luminance onto the gradient: black takes the first stop's colour, white
    /// the last one's.
    /// </summary>
    public class GradientMapFilter : GradientEffectFilter
    {
        public GradientMapFilter()
            : base(Stop(0, 20, 0, 60), Stop(0.5f, 200, 40, 80), Stop(1, 255, 230, 120))
        {
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            return Table[Luminance(r, g, b)];
        }
    }
}
