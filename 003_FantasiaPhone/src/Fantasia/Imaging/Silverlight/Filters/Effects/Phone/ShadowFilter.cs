namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// The dark parts of the picture cast a soft shadow Distance pixels down and to the right:
    /// where the blurred picture that far up and to the left is darker than here, the pixel is
    /// darkened by Opacity times the part of its brightness missing there. Nothing gets lighter.
    /// </summary>
    public class ShadowFilter : SilverlightFilter
    {
        public ShadowFilter()
        {
            Distance = 8;
            Opacity = 0.8;
        }

        public int Distance { get; set; }

        /// <summary>
        /// 0 leaves the picture as it is.
        /// </summary>
        public double Opacity { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            int[] blurred = new int[source.Length];
            SpatialFilterHelper.Blur(source, blurred, width, height, Distance / 2);
            int opacity = (int)(Opacity * 256);
            for (int y = 0; y < height; y++)
            {
                int sy = SpatialFilterHelper.Clamp(y - Distance, height - 1);
                for (int x = 0; x < width; x++)
                {
                    int sx = SpatialFilterHelper.Clamp(x - Distance, width - 1);
                    int i = y * width + x;
                    int here = SpatialFilterHelper.Luminance(blurred[i]);
                    int there = SpatialFilterHelper.Luminance(blurred[sy * width + sx]);
                    int darkness = there < here ? (here - there) * 255 / here * opacity >> 8 : 0;
                    int p = source[i];
                    int r = (p >> 16) & 0xff;
                    int g = (p >> 8) & 0xff;
                    int b = p & 0xff;
                    target[i] = SpatialFilterHelper.Pack((p >> 24) & 0xff, r - r * darkness / 255, g - g * darkness / 255, b - b * darkness / 255);
                }
            }
        }
    }
}
