/*
 * Replaces each pixel with the average colour of the most common brightness band in its
 * (2·Radius+1)² window. At the default Radius of 3, that window holds 49 samples. Per-bin counts
 * and channel sums live in five arrays that are allocated once and cleared for every pixel. Work
 * grows with width × height × window size.
 */
namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Oil paint: the brightness within Radius of a pixel is sorted into Levels bins, and the
    /// pixel takes the average colour of the fullest bin, so areas merge into dabs of one colour.
    /// </summary>
    public class OilPortraitFilter : SilverlightFilter
    {
        public OilPortraitFilter()
        {
            Radius = 3;
            Levels = 16;
        }

        public int Radius { get; set; }

        public int Levels { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            int radius = Radius;
            // At least two bins are always used.
            int levels = Levels > 1 ? Levels : 2;
            // Window samples are always read through pixels, and results are written only to
            // target.
            int[] pixels = SpatialFilterHelper.Unshared(source, target);
            int[] count = new int[levels];
            int[] sa = new int[levels];
            int[] sr = new int[levels];
            int[] sg = new int[levels];
            int[] sb = new int[levels];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    System.Array.Clear(count, 0, levels);
                    System.Array.Clear(sa, 0, levels);
                    System.Array.Clear(sr, 0, levels);
                    System.Array.Clear(sg, 0, levels);
                    System.Array.Clear(sb, 0, levels);
                    int fullest = 0;
                    for (int yy = y - radius; yy <= y + radius; yy++)
                    {
                        // Coordinates that leave the picture go through SpatialFilterHelper.Clamp
                        // against the last row or column index before indexing.
                        int row = SpatialFilterHelper.Clamp(yy, height - 1) * width;
                        for (int xx = x - radius; xx <= x + radius; xx++)
                        {
                            int p = pixels[row + SpatialFilterHelper.Clamp(xx, width - 1)];
                            // With 16 levels, luminance 200 falls in bin 200 * 16 / 256 = 12.
                            int bin = SpatialFilterHelper.Luminance(p) * levels / 256;
                            count[bin]++;
                            sa[bin] += (p >> 24) & 0xff; sr[bin] += (p >> 16) & 0xff; sg[bin] += (p >> 8) & 0xff; sb[bin] += p & 0xff;
                            // The test is strictly greater, so on a tie the bin that first reached
                            // the count keeps winning. For Radius ≥ 0, fullest always holds at
                            // least one sample.
                            if (count[bin] > count[fullest])
                            {
                                fullest = bin;
                            }
                        }
                    }
                    int n = count[fullest];
                    // Integer division truncates each channel average, alpha included.
                    target[y * width + x] = sa[fullest] / n << 24 | sr[fullest] / n << 16 | sg[fullest] / n << 8 | sb[fullest] / n;
                }
            }
        }
    }
}
