namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A vignette laid on in overlay blend: a grey that is mid grey in the middle (no change) and
    /// darkens toward the corners, so the edges sink into deep, saturated shadow while their
    /// highlights hold.
    /// </summary>
    public class VignetteOverlayFilter : ColorEffectFilter
    {
        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            double d = DistanceFrom(x, y, 0.5, 0.5);
            int shade = Clamp((int)(128 - 128 * d * d));
            return SpatialFilterHelper.Overlay(r, shade) << 16 | SpatialFilterHelper.Overlay(g, shade) << 8 | SpatialFilterHelper.Overlay(b, shade);
        }
    }
}
