using System;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// The picture woven from threads ThreadWidth pixels wide: in squares of that size, laid as a
    /// chequerboard, a thread runs across or down, with the square's average colour, rounded by
    /// shading darker toward its two sides.
    /// </summary>
    public class WovenFilter : SilverlightFilter
    {
        public WovenFilter()
        {
            ThreadWidth = 8;
        }

        public int ThreadWidth { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            int size = ThreadWidth > 1 ? ThreadWidth : 2;
            int[] cells = new PixelateFilter { CellSize = size }.Apply(new SilverlightBitmap(width, height, source, false)).Pixels;
            int[] shade = new int[size];
            for (int u = 0; u < size; u++)
            {
                shade[u] = (int)(140 + 116 * Math.Sin(Math.PI * (u + 0.5) / size));
            }

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bool across = ((x / size + y / size) & 1) == 0;
                    int s = shade[across ? y % size : x % size];
                    int p = cells[y * width + x];
                    target[y * width + x] = (p & unchecked((int)0xff000000)) | ((p >> 16) & 0xff) * s / 256 << 16 | ((p >> 8) & 0xff) * s / 256 << 8 | (p & 0xff) * s / 256;
                }
            }
        }
    }
}
