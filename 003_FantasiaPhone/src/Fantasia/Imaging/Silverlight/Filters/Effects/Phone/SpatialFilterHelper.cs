using System;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// What the filters that read a pixel's neighbours share. Pixels are premultiplied ARGB32;
    /// colour work treats them as opaque and Pack keeps each channel within the alpha.
    /// </summary>
    internal static class SpatialFilterHelper
    {
        /// <summary>
        /// Source itself, or a copy of it when the filter writes into the same array, so that
        /// neighbours are read before they are written.
        /// </summary>
        public static int[] Unshared(int[] source, int[] target)
        {
            return source == target ? (int[])source.Clone() : source;
        }

        public static int Luminance(int p)
        {
            return (77 * ((p >> 16) & 0xff) + 151 * ((p >> 8) & 0xff) + 28 * (p & 0xff)) >> 8;
        }

        public static int Clamp(int v, int max)
        {
            if (v < 0) return 0;
            if (v > max) return max;
            return v;
        }

        /// <summary>
        /// The straight colour of a premultiplied pixel, alpha kept.
        /// </summary>
        public static int Unpremultiply(int p)
        {
            int a = (p >> 24) & 0xff;
            if (a == 0 || a == 255) return p;
            return a << 24 | Clamp(((p >> 16) & 0xff) * 255 / a, 255) << 16 | Clamp(((p >> 8) & 0xff) * 255 / a, 255) << 8 | Clamp((p & 0xff) * 255 / a, 255);
        }

        /// <summary>
        /// The premultiplied pixel of a straight colour, alpha kept.
        /// </summary>
        public static int Premultiply(int p)
        {
            int a = (p >> 24) & 0xff;
            if (a == 255) return p;
            return a << 24 | ((p >> 16) & 0xff) * a * 32897 >> 23 << 16 | ((p >> 8) & 0xff) * a * 32897 >> 23 << 8 | (p & 0xff) * a * 32897 >> 23;
        }

        /// <summary>
        /// Overlay blend of a channel p with c, both 0..255.
        /// </summary>
        public static int Overlay(int p, int c)
        {
            return p < 128 ? 2 * p * c / 255 : 255 - 2 * (255 - p) * (255 - c) / 255;
        }

        /// <summary>
        /// Screen blend of a channel a with b, both 0..255.
        /// </summary>
        public static double Screen(double a, double b)
        {
            return 255 - (255 - a) * (255 - b) / 255;
        }

        /// <summary>
        /// A pixel of alpha a with each channel clamped to 0..a.
        /// </summary>
        public static int Pack(int a, int r, int g, int b)
        {
            return a << 24 | Clamp(r, a) << 16 | Clamp(g, a) << 8 | Clamp(b, a);
        }

        /// <summary>
        /// p moved toward q by t/256, every channel alpha included.
        /// </summary>
        public static int Mix(int p, int q, int t)
        {
            int result = 0;
            for (int shift = 0; shift < 32; shift += 8)
            {
                int a = (p >> shift) & 0xff;
                int b = (q >> shift) & 0xff;
                result |= (a + ((b - a) * t >> 8)) << shift;
            }
            return result;
        }

        /// <summary>
        /// The bilinear pixel at (x, y), positions outside the picture taking its border.
        /// </summary>
        public static int Sample(int[] pixels, int width, int height, double x, double y)
        {
            if (x < 0) x = 0;
            if (y < 0) y = 0;
            if (x > width - 1) x = width - 1;
            if (y > height - 1) y = height - 1;
            int x0 = (int)x;
            int y0 = (int)y;
            int x1 = x0 < width - 1 ? x0 + 1 : x0;
            int y1 = y0 < height - 1 ? y0 + 1 : y0;
            int fx = (int)((x - x0) * 256);
            int top = Mix(pixels[y0 * width + x0], pixels[y0 * width + x1], fx);
            int bottom = Mix(pixels[y1 * width + x0], pixels[y1 * width + x1], fx);
            return Mix(top, bottom, (int)((y - y0) * 256));
        }

        /// <summary>
        /// Three box blurs of the given radius, each along the rows and then the columns, which
        /// comes close to a Gaussian blur; the picture's border is repeated outside it.
        /// </summary>
        public static void Blur(int[] source, int[] target, int width, int height, int radius)
        {
            int[] pixels = (int[])source.Clone();
            int[] temp = new int[pixels.Length];
            for (int pass = 0; pass < 3 && radius > 0; pass++)
            {
                BoxLines(pixels, temp, width, height, 1, width, radius);
                BoxLines(temp, pixels, height, width, width, 1, radius);
            }
            Array.Copy(pixels, target, pixels.Length);
        }

        /// <summary>
        /// Averages every pixel over 2 * radius + 1 pixels of its line. The lines are length
        /// long, step apart from pixel to pixel and lineStep apart from line to line.
        /// </summary>
        private static void BoxLines(int[] source, int[] target, int length, int lines, int step, int lineStep, int radius)
        {
            int div = 2 * radius + 1;
            for (int line = 0; line < lines; line++)
            {
                int start = line * lineStep;
                int sa = 0, sr = 0, sg = 0, sb = 0;
                for (int k = -radius; k <= radius; k++)
                {
                    int p = source[start + Clamp(k, length - 1) * step];
                    sa += (p >> 24) & 0xff; sr += (p >> 16) & 0xff; sg += (p >> 8) & 0xff; sb += p & 0xff;
                }
                for (int i = 0; i < length; i++)
                {
                    target[start + i * step] = (sa + radius) / div << 24 | (sr + radius) / div << 16 | (sg + radius) / div << 8 | (sb + radius) / div;
                    int pOut = source[start + Clamp(i - radius, length - 1) * step];
                    int pIn = source[start + Clamp(i + radius + 1, length - 1) * step];
                    sa += ((pIn >> 24) & 0xff) - ((pOut >> 24) & 0xff);
                    sr += ((pIn >> 16) & 0xff) - ((pOut >> 16) & 0xff);
                    sg += ((pIn >> 8) & 0xff) - ((pOut >> 8) & 0xff);
                    sb += (pIn & 0xff) - (pOut & 0xff);
                }
            }
        }

        /// <summary>
        /// The length of the luminance gradient (Sobel) at every pixel, 0..255.
        /// </summary>
        public static int[] Edges(int[] pixels, int width, int height)
        {
            int[] lum = new int[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                lum[i] = Luminance(pixels[i]);
            }

            int[] edges = new int[pixels.Length];
            for (int y = 0; y < height; y++)
            {
                int up = (y > 0 ? y - 1 : y) * width;
                int row = y * width;
                int down = (y < height - 1 ? y + 1 : y) * width;
                for (int x = 0; x < width; x++)
                {
                    int left = x > 0 ? x - 1 : x;
                    int right = x < width - 1 ? x + 1 : x;
                    int gx = lum[up + right] + 2 * lum[row + right] + lum[down + right] - lum[up + left] - 2 * lum[row + left] - lum[down + left];
                    int gy = lum[down + left] + 2 * lum[down + x] + lum[down + right] - lum[up + left] - 2 * lum[up + x] - lum[up + right];
                    edges[row + x] = Clamp((int)Math.Sqrt(gx * gx + gy * gy) / 4, 255);
                }
            }
            return edges;
        }

        /// <summary>
        /// Moves every pixel along the line from the centre (cx, cy): a pixel at distance r,
        /// within radius, takes the picture at distance radius * (r / radius) ^ power, so a power
        /// above 1 spreads the middle out and one below 1 draws the surroundings in.
        /// </summary>
        public static void RadialWarp(int[] source, int[] target, int width, int height, double cx, double cy, double radius, double power)
        {
            int[] pixels = Unshared(source, target);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double dx = x - cx;
                    double dy = y - cy;
                    double r = Math.Sqrt(dx * dx + dy * dy);
                    int i = y * width + x;
                    if (r >= radius || r == 0)
                    {
                        target[i] = pixels[i];
                        continue;
                    }
                    double f = Math.Pow(r / radius, power - 1);
                    target[i] = Sample(pixels, width, height, cx + dx * f, cy + dy * f);
                }
            }
        }
    }
}
