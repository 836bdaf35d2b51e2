namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Base of the colour and tone effects: each pixel's straight (not premultiplied) colour is
    /// mapped to a new colour, which may depend on where the pixel lies. Alpha is kept.
    /// </summary>
    public abstract class ColorEffectFilter : SilverlightFilter
    {
        /// <summary>
        /// Runs once before the pixels are mapped, for effects that look at the whole picture
        /// first. Source is premultiplied.
        /// </summary>
        protected virtual void Prepare(int[] source)
        {
        }

        /// <summary>
        /// The new colour (0x00RRGGBB, see Rgb) of a pixel of colour r, g, b (0..255) at x, y.
        /// </summary>
        protected abstract int MapColor(int r, int g, int b, int x, int y);

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            Prepare(source);

            int width = Width;
            int len = source.Length;
            for (int i = 0; i < len; i++)
            {
                int p = source[i];
                int a = (p >> 24) & 0xff;
                if (a == 0)
                {
                    target[i] = 0;
                    continue;
                }

                int r = (p >> 16) & 0xff;
                int g = (p >> 8) & 0xff;
                int b = p & 0xff;
                if (a != 255)
                {
                    r = Clamp(r * 255 / a);
                    g = Clamp(g * 255 / a);
                    b = Clamp(b * 255 / a);
                }

                int c = MapColor(r, g, b, i % width, i / width);
                if (a != 255)
                {
                    r = ((c >> 16) & 0xff) * a * 32897 >> 23;
                    g = ((c >> 8) & 0xff) * a * 32897 >> 23;
                    b = (c & 0xff) * a * 32897 >> 23;
                    c = r << 16 | g << 8 | b;
                }
                target[i] = a << 24 | (c & 0xffffff);
            }
        }

        /// <summary>
        /// A colour from channels that are clamped to 0..255 first.
        /// </summary>
        protected static int Rgb(double r, double g, double b)
        {
            return Clamp((int)(r + 0.5)) << 16 | Clamp((int)(g + 0.5)) << 8 | Clamp((int)(b + 0.5));
        }

        protected static int Clamp(int v)
        {
            if (v < 0) return 0;
            if (v > 255) return 255;
            return v;
        }

        /// <summary>
        /// 0.30 R + 0.59 G + 0.11 B, 0..255.
        /// </summary>
        protected static int Luminance(int r, int g, int b)
        {
            return (77 * r + 151 * g + 28 * b) >> 8;
        }

        /// <summary>
        /// The straight luminance of a premultiplied pixel.
        /// </summary>
        protected static int PixelLuminance(int p)
        {
            int a = (p >> 24) & 0xff;
            if (a == 0) return 0;
            int lum = Luminance((p >> 16) & 0xff, (p >> 8) & 0xff, p & 0xff);
            return a == 255 ? lum : Clamp(lum * 255 / a);
        }

        /// <summary>
        /// Distance of x, y from the normalised point cx, cy (0..1 of the picture), as a fraction
        /// of half the picture's diagonal.
        /// </summary>
        protected double DistanceFrom(int x, int y, double cx, double cy)
        {
            double dx = x - cx * Width;
            double dy = y - cy * Height;
            return System.Math.Sqrt(dx * dx + dy * dy) * 2 / System.Math.Sqrt((double)Width * Width + (double)Height * Height);
        }

        /// <summary>
        /// The luminance of every pixel averaged over the square of side 2 * radius + 1 around
        /// it (a box blur through running sums).
        /// </summary>
        protected int[] BlurredLuminance(int[] source, int radius)
        {
            int width = Width;
            int height = Height;
            long[] sums = new long[(width + 1) * (height + 1)];
            for (int y = 0; y < height; y++)
            {
                long row = 0;
                for (int x = 0; x < width; x++)
                {
                    row += PixelLuminance(source[y * width + x]);
                    sums[(y + 1) * (width + 1) + x + 1] = sums[y * (width + 1) + x + 1] + row;
                }
            }

            int[] blurred = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                int y0 = System.Math.Max(0, y - radius), y1 = System.Math.Min(height, y + radius + 1);
                for (int x = 0; x < width; x++)
                {
                    int x0 = System.Math.Max(0, x - radius), x1 = System.Math.Min(width, x + radius + 1);
                    long sum = sums[y1 * (width + 1) + x1] - sums[y0 * (width + 1) + x1] - sums[y1 * (width + 1) + x0] + sums[y0 * (width + 1) + x0];
                    blurred[y * width + x] = (int)(sum / ((x1 - x0) * (y1 - y0)));
                }
            }
            return blurred;
        }
    }
}
