using System.Windows;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Blurs along the lines from Center outward, as a photo taken while zooming: every pixel is
    /// the average of the picture from itself toward the centre over Strength of its distance
    /// to it, so the centre stays sharp and the blur grows outward.
    /// </summary>
    public class ZoomBlurFilter : SilverlightFilter
    {
        private const int Samples = 16;

        public ZoomBlurFilter()
        {
            Center = new Point(0.5, 0.5);
            Strength = 0.2;
        }

        /// <summary>
        /// As fractions of the picture's width and height.
        /// </summary>
        public Point Center { get; set; }

        /// <summary>
        /// 0 leaves the picture as it is.
        /// </summary>
        public double Strength { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            int[] pixels = SpatialFilterHelper.Unshared(source, target);
            double cx = Center.X * (width - 1);
            double cy = Center.Y * (height - 1);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int sa = 0, sr = 0, sg = 0, sb = 0;
                    for (int k = 0; k < Samples; k++)
                    {
                        double f = 1 - Strength * k / (Samples - 1);
                        int p = SpatialFilterHelper.Sample(pixels, width, height, cx + (x - cx) * f, cy + (y - cy) * f);
                        sa += (p >> 24) & 0xff; sr += (p >> 16) & 0xff; sg += (p >> 8) & 0xff; sb += p & 0xff;
                    }
                    target[y * width + x] = sa / Samples << 24 | sr / Samples << 16 | sg / Samples << 8 | sb / Samples;
                }
            }
        }
    }
}
