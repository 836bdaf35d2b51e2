using System;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Diffuses the picture: every pixel takes the colour of a random pixel at most Radius pixels
    /// away in each direction. The same picture always comes out the same.
    /// </summary>
    public class FuzzFilter : SilverlightFilter
    {
        public FuzzFilter()
        {
            Radius = 3;
        }

        public int Radius { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            int[] pixels = SpatialFilterHelper.Unshared(source, target);
            Random random = new Random(1);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int sx = SpatialFilterHelper.Clamp(x + random.Next(-Radius, Radius + 1), width - 1);
                    int sy = SpatialFilterHelper.Clamp(y + random.Next(-Radius, Radius + 1), height - 1);
                    target[y * width + x] = pixels[sy * width + sx];
                }
            }
        }
    }
}
