namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Smooth skin (a surface blur): every pixel becomes the average of its neighbours within
    /// Radius, each weighted by how little its brightness differs from the pixel's, and not at
    /// all from Threshold on. Small blemishes and grain smooth out while strong edges stay.
    /// </summary>
    public class BeautyShotFilter : SilverlightFilter
    {
        public BeautyShotFilter()
        {
            Radius = 4;
            Threshold = 24;
        }

        public int Radius { get; set; }

        /// <summary>
        /// A brightness difference 0..255.
        /// </summary>
        public int Threshold { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            int radius = Radius;
            int[] pixels = SpatialFilterHelper.Unshared(source, target);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int l = SpatialFilterHelper.Luminance(pixels[y * width + x]);
                    long sw = 0, sa = 0, sr = 0, sg = 0, sb = 0;
                    for (int yy = y - radius; yy <= y + radius; yy++)
                    {
                        int row = SpatialFilterHelper.Clamp(yy, height - 1) * width;
                        for (int xx = x - radius; xx <= x + radius; xx++)
                        {
                            int p = pixels[row + SpatialFilterHelper.Clamp(xx, width - 1)];
                            int d = SpatialFilterHelper.Luminance(p) - l;
                            int w = Threshold - (d < 0 ? -d : d);
                            if (w <= 0)
                            {
                                continue;
                            }
                            sw += w;
                            sa += ((p >> 24) & 0xff) * w; sr += ((p >> 16) & 0xff) * w; sg += ((p >> 8) & 0xff) * w; sb += (p & 0xff) * w;
                        }
                    }
                    // The pixel itself always weighs Threshold, so sw is never 0 while Threshold is positive.
                    target[y * width + x] = sw == 0 ? pixels[y * width + x] : (int)(sa / sw << 24 | sr / sw << 16 | sg / sw << 8 | sb / sw);
                }
            }
        }
    }
}
