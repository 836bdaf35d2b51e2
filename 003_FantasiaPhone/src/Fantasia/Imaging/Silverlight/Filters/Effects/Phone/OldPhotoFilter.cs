namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// An old faded print: a brown-yellow tone of the lightness, blacks and whites faded toward
    /// the paper's middle, edges darkened and a fine grain.
    /// </summary>
    public class OldPhotoFilter : ColorEffectFilter
    {
        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            double lum = 40 + Luminance(r, g, b) * 0.7;
            double d = DistanceFrom(x, y, 0.5, 0.5);
            lum = lum * (1 - 0.3 * d * d) + ((x * 73856093 ^ y * 19349663) & 15) - 7;
            return Rgb(lum * 1.1, lum * 0.92, lum * 0.66);
        }
    }
}
