/*
 * Blurs the picture, posterises each unpremultiplied channel to Levels evenly spaced values, lifts
 * them a fifth toward white, then darkens every pixel by the edge strength found on those washes,
 * keeping alpha.
 */
namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Watercolour washes: the blurred picture is laid down in flat washes of Levels values a
    /// channel, lightened toward the paper, and the pigment gathers darker along the washes'
    /// borders.
    /// </summary>
    public class WatercolorFilter : SilverlightFilter
    {
        public WatercolorFilter()
        {
            Levels = 8;
        }

        public int Levels { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            // Levels under 3 count as 2, so steps is at least 1; the default 8 gives 7 steps.
            int steps = (Levels > 2 ? Levels : 2) - 1;
            int[] washes = new int[source.Length];
            SpatialFilterHelper.Blur(source, washes, Width, Height, 2);
            for (int i = 0; i < washes.Length; i++)
            {
                int p = SpatialFilterHelper.Unpremultiply(washes[i]);
                int a = (p >> 24) & 0xff;
                // Rounds to the nearest step: 100 with 7 steps gives (700+127)/255 = 3, then
                // 3*255/7 = 109.
                int r = (((p >> 16) & 0xff) * steps + 127) / 255 * 255 / steps;
                int g = (((p >> 8) & 0xff) * steps + 127) / 255 * 255 / steps;
                int b = ((p & 0xff) * steps + 127) / 255 * 255 / steps;
                washes[i] = SpatialFilterHelper.Premultiply(a << 24 | r + (255 - r) / 5 << 16 | g + (255 - g) / 5 << 8 | b + (255 - b) / 5);
            }

            int[] borders = SpatialFilterHelper.Edges(washes, Width, Height);
            for (int i = 0; i < washes.Length; i++)
            {
                int p = washes[i];
                // A third of the edge value comes off the full 255 scale applied to each
                // premultiplied channel.
                int dark = 255 - borders[i] / 3;
                target[i] = (p & unchecked((int)0xff000000)) | ((p >> 16) & 0xff) * dark / 255 << 16 | ((p >> 8) & 0xff) * dark / 255 << 8 | (p & 0xff) * dark / 255;
            }
        }
    }
}
