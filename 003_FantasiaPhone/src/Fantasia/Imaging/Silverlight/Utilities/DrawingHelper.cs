using System;

namespace Fantasia.Imaging.Silverlight.Utilities
{
    public static class DrawingHelper
    {
        /// <summary>
        /// Draws an antialiased line (Wu's method) from (x0, y0) to (x1, y1), both ends included,
        /// blending src-over into premultiplied ARGB pixels and skipping whatever falls outside
        /// width by height. The colour comes split as srb = R &lt;&lt; 16 | B and sg = G, so red
        /// and blue blend in one multiply. Opacity is 0..255.
        /// </summary>
        public static void AALine(int[] pixels, int width, int height, short x0, short y0, short x1, short y1, int opacity, uint srb, uint sg)
        {
            if (opacity <= 0)
            {
                return;
            }
            if (opacity > 255)
            {
                opacity = 255;
            }

            int dx = x1 - x0;
            int dy = y1 - y0;

            if (dx == 0 && dy == 0)
            {
                Blend(pixels, width, height, x0, y0, opacity, srb, sg);
                return;
            }

            if (Math.Abs(dx) >= Math.Abs(dy))
            {
                // Step along x; y advances by a 16.16 fixed point gradient.
                if (dx < 0)
                {
                    short t = x0; x0 = x1; x1 = t;
                    t = y0; y0 = y1; y1 = t;
                    dy = -dy;
                }
                int gradient = (dy << 16) / Math.Abs(dx);
                int y = y0 << 16;
                for (int x = x0; x <= x1; x++)
                {
                    int frac = (y >> 8) & 0xff;
                    int yi = y >> 16;
                    Blend(pixels, width, height, x, yi, (255 - frac) * opacity * 32897 >> 23, srb, sg);
                    Blend(pixels, width, height, x, yi + 1, frac * opacity * 32897 >> 23, srb, sg);
                    y += gradient;
                }
            }
            else
            {
                // Step along y; x advances by a 16.16 fixed point gradient.
                if (dy < 0)
                {
                    short t = x0; x0 = x1; x1 = t;
                    t = y0; y0 = y1; y1 = t;
                    dx = -dx;
                }
                int gradient = (dx << 16) / Math.Abs(dy);
                int x = x0 << 16;
                for (int y = y0; y <= y1; y++)
                {
                    int frac = (x >> 8) & 0xff;
                    int xi = x >> 16;
                    Blend(pixels, width, height, xi, y, (255 - frac) * opacity * 32897 >> 23, srb, sg);
                    Blend(pixels, width, height, xi + 1, y, frac * opacity * 32897 >> 23, srb, sg);
                    x += gradient;
                }
            }
        }

        /// <summary>
        /// Src-over of the colour at alpha a (0..255) onto one premultiplied pixel.
        /// </summary>
        private static void Blend(int[] pixels, int width, int height, int x, int y, int a, uint srb, uint sg)
        {
            if (a <= 0 || x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }

            int index = y * width + x;
            uint d = (uint)pixels[index];

            // 0..256 weight, so the blends can shift by 8 instead of dividing by 255. Each lane of
            // rb stays below 256 * 256 and cannot carry into the other.
            uint w = (uint)(a + (a >> 7));
            uint inv = 256 - w;

            uint rb = ((srb * w + (d & 0x00ff00ff) * inv) >> 8) & 0x00ff00ff;
            uint g = (sg * w + ((d >> 8) & 0xff) * inv) >> 8;
            uint alpha = (255 * w + (d >> 24) * inv) >> 8;

            pixels[index] = (int)(alpha << 24 | rb | g << 8);
        }

        public static void Fill(int[] array, int value)
        {
            int len = array.Length;
            for (int i = 0; i < len; i++)
            {
                array[i] = value;
            }
        }

        public static void Fill(SilverlightBitmap bitmap, int argb)
        {
            Fill(bitmap.Pixels, argb);
        }

        /// <summary>
        /// A 0..255 mask rising from 0 at the left column to 255 at the right one.
        /// </summary>
        public static void FillHorizontalGradient(int[] mask, int width, int height)
        {
            int last = width > 1 ? width - 1 : 1;
            int i = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    mask[i++] = width > 1 ? x * 255 / last : 255;
                }
            }
        }

        /// <summary>
        /// A 0..255 mask rising from 0 at the top row to 255 at the bottom one.
        /// </summary>
        public static void FillVerticalGradient(int[] mask, int width, int height)
        {
            int last = height > 1 ? height - 1 : 1;
            int i = 0;
            for (int y = 0; y < height; y++)
            {
                int v = height > 1 ? y * 255 / last : 255;
                for (int x = 0; x < width; x++)
                {
                    mask[i++] = v;
                }
            }
        }

        /// <summary>
        /// A 0..255 mask that is 255 around the centre and fades smoothly to 0 toward the corners,
        /// following an ellipse with the picture's proportions. With d the distance from the
        /// centre in half-sizes (1 at the middle of an edge), it is 255 up to d = 0.3 and 0 from
        /// d = 1.3 on.
        /// </summary>
        public static void FillVignetteGradient(int[] mask, int width, int height)
        {
            const double inner = 0.3;
            const double outer = 1.3;

            double cx = (width - 1) * 0.5;
            double cy = (height - 1) * 0.5;
            double rx = cx > 0 ? cx : 1;
            double ry = cy > 0 ? cy : 1;

            int i = 0;
            for (int y = 0; y < height; y++)
            {
                double ny = (y - cy) / ry;
                for (int x = 0; x < width; x++)
                {
                    double nx = (x - cx) / rx;
                    double d = Math.Sqrt(nx * nx + ny * ny);
                    double t = (outer - d) / (outer - inner);
                    if (t < 0) t = 0;
                    if (t > 1) t = 1;
                    // Smoothstep, so the fade has no visible edge at either end.
                    t = t * t * (3 - 2 * t);
                    mask[i++] = (int)(t * 255 + 0.5);
                }
            }
        }

        /// <summary>
        /// A 0..255 mask that is 255 inside and falls to 0 at the picture's edges over borderX
        /// columns on the left and right and borderY rows at the top and bottom.
        /// </summary>
        public static void FillBorderFade(int[] mask, int width, int height, int borderX, int borderY)
        {
            int i = 0;
            for (int y = 0; y < height; y++)
            {
                int dy = Math.Min(y, height - 1 - y);
                int vy = dy >= borderY ? 255 : dy * 255 / borderY;
                for (int x = 0; x < width; x++)
                {
                    int dx = Math.Min(x, width - 1 - x);
                    int vx = dx >= borderX ? 255 : dx * 255 / borderX;
                    mask[i++] = vx < vy ? vx : vy;
                }
            }
        }
    }
}
