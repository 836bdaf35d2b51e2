namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// The photographic negative: every channel inverted.
    /// </summary>
    public class NegativeFilter : ColorEffectFilter
    {
        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            return (255 - r) << 16 | (255 - g) << 8 | (255 - b);
        }
    }
}
