namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// The bottom right corner of the picture curls over like a page: the page is folded along a
    /// diagonal line that cuts off Amount of the picture's diagonal, the corner beyond it shows
    /// Background, and the folded flap lies over the page showing its back: the picture faintly
    /// through the paper, shaded darker toward the fold where it bends.
    /// </summary>
    public class CurlFilter : SilverlightFilter
    {
        public CurlFilter()
        {
            Amount = 0.3;
            Background = unchecked((int)0xffffffff);
        }

        public double Amount { get; set; }

        /// <summary>
        /// Premultiplied ARGB32.
        /// </summary>
        public int Background { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            int[] pixels = SpatialFilterHelper.Unshared(source, target);
            // The fold is the line x + y = fold; the corner's tip lies reach beyond it.
            double reach = (width - 1 + height - 1) * Amount;
            double fold = width - 1 + height - 1 - reach;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = y * width + x;
                    double beyond = x + y - fold;
                    if (beyond > 0)
                    {
                        target[i] = Background;
                        continue;
                    }

                    // The flap point that lands here is this pixel mirrored across the fold.
                    double bx = fold - y;
                    double by = fold - x;
                    if (bx > width - 1 || by > height - 1)
                    {
                        target[i] = pixels[i];
                        continue;
                    }
                    int back = SpatialFilterHelper.Mix(pixels[(int)by * width + (int)bx], unchecked((int)0xffffffff), 180);
                    int shade = 150 + (int)(-beyond / reach * 106);
                    int r = ((back >> 16) & 0xff) * shade >> 8;
                    int g = ((back >> 8) & 0xff) * shade >> 8;
                    int b = (back & 0xff) * shade >> 8;
                    target[i] = SpatialFilterHelper.Pack(255, r, g, b);
                }
            }
        }
    }
}
