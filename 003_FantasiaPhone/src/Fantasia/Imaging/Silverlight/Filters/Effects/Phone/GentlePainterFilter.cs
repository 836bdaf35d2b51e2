namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Soft paint strokes that keep the outlines (the Kuwahara filter): of the four squares of
    /// Radius + 1 pixels that have a pixel as a corner, the one whose brightness varies least
    /// gives the pixel its average colour. Fine detail and noise smooth out, edges stay.
    /// </summary>
    public class GentlePainterFilter : SilverlightFilter
    {
        public GentlePainterFilter()
        {
            Radius = 3;
        }

        public int Radius { get; set; }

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
                    long leastVariance = long.MaxValue;
                    int best = 0;
                    for (int quadrant = 0; quadrant < 4; quadrant++)
                    {
                        int left = (quadrant & 1) == 0 ? x - radius : x;
                        int top = (quadrant & 2) == 0 ? y - radius : y;
                        int n = 0, sa = 0, sr = 0, sg = 0, sb = 0, sl = 0;
                        long sl2 = 0;
                        for (int yy = top; yy <= top + radius; yy++)
                        {
                            int row = SpatialFilterHelper.Clamp(yy, height - 1) * width;
                            for (int xx = left; xx <= left + radius; xx++)
                            {
                                int p = pixels[row + SpatialFilterHelper.Clamp(xx, width - 1)];
                                int l = SpatialFilterHelper.Luminance(p);
                                n++; sl += l; sl2 += l * l;
                                sa += (p >> 24) & 0xff; sr += (p >> 16) & 0xff; sg += (p >> 8) & 0xff; sb += p & 0xff;
                            }
                        }
                        // n times n times the variance, enough to compare squares of one size.
                        long variance = sl2 * n - (long)sl * sl;
                        if (variance < leastVariance)
                        {
                            leastVariance = variance;
                            best = sa / n << 24 | sr / n << 16 | sg / n << 8 | sb / n;
                        }
                    }
                    target[y * width + x] = best;
                }
            }
        }
    }
}
