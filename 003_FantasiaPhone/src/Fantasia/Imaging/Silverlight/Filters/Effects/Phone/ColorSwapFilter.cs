namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Swaps the red channel with the blue one, or with the green one when SwapRedGreen is set.
    /// </summary>
    public class ColorSwapFilter : ColorEffectFilter
    {
        public bool SwapRedGreen { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            return SwapRedGreen ? g << 16 | r << 8 | b : b << 16 | g << 8 | r;
        }
    }
}
