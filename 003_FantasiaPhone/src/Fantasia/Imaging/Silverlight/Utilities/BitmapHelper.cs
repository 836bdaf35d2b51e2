namespace Fantasia.Imaging.Silverlight.Utilities
{
    public static class BitmapHelper
    {
        /// <summary>
        /// Scales src (sw by sh) into dst (dw by dh), each destination pixel taking the source
        /// pixel its top-left corner falls on.
        /// </summary>
        public static void ResizeNearestNeighbour(int[] src, int sw, int sh, int[] dst, int dw, int dh)
        {
            int d = 0;
            for (int y = 0; y < dh; y++)
            {
                int row = (int)((long)y * sh / dh) * sw;
                for (int x = 0; x < dw; x++)
                {
                    dst[d++] = src[row + (int)((long)x * sw / dw)];
                }
            }
        }

        /// <summary>
        /// The same for an 8-bit mask, widened to ints 0..255.
        /// </summary>
        public static void ResizeNearestNeighbour(byte[] src, int sw, int sh, int[] dst, int dw, int dh)
        {
            int d = 0;
            for (int y = 0; y < dh; y++)
            {
                int row = (int)((long)y * sh / dh) * sw;
                for (int x = 0; x < dw; x++)
                {
                    dst[d++] = src[row + (int)((long)x * sw / dw)];
                }
            }
        }

        /// <summary>
        /// Mirrors every row in place.
        /// </summary>
        public static void FlipHorizontal(int[] pixels, int width, int height)
        {
            for (int y = 0; y < height; y++)
            {
                int left = y * width;
                int right = left + width - 1;
                while (left < right)
                {
                    int t = pixels[left];
                    pixels[left] = pixels[right];
                    pixels[right] = t;
                    left++;
                    right--;
                }
            }
        }

        /// <summary>
        /// Mirrors the bitmap in place; the caller invalidates it.
        /// </summary>
        public static void FlipHorizontal(SilverlightBitmap bitmap)
        {
            FlipHorizontal(bitmap.Pixels, bitmap.Width, bitmap.Height);
        }
    }
}
