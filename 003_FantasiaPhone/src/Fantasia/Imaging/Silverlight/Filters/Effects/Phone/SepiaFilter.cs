namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Sepia toning: each pixel becomes the brown sepia tone of its luminance.
    /// </summary>
    public class SepiaFilter : ColorEffectFilter
    {
        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int lum = Luminance(r, g, b);
            return Rgb(lum * 1.07, lum * 0.74, lum * 0.43);
        }
    }
}
