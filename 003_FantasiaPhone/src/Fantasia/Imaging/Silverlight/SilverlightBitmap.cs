using System;
using System.Windows.Media.Imaging;

namespace Fantasia.Imaging.Silverlight
{
    /// <summary>
    /// A WriteableBitmap with its size and premultiplied ARGB32 pixels at hand. Pixels is the
    /// bitmap's own array, so writers change the bitmap directly and then call
    /// Bitmap.Invalidate(). Only a bitmap made over a caller's array (copy false) has no
    /// WriteableBitmap, since one cannot be laid over an existing array.
    /// </summary>
    public class SilverlightBitmap
    {
        private readonly WriteableBitmap _bitmap;
        private readonly int[] _pixels;
        private readonly int _width;
        private readonly int _height;

        public SilverlightBitmap(WriteableBitmap bitmap)
        {
            _bitmap = bitmap;
            _pixels = bitmap.Pixels;
            _width = bitmap.PixelWidth;
            _height = bitmap.PixelHeight;
        }

        /// <summary>
        /// A new bitmap, all pixels 0 (transparent).
        /// </summary>
        public SilverlightBitmap(int width, int height)
            : this(new WriteableBitmap(width, height))
        {
        }

        /// <summary>
        /// With copy true the pixels are copied into a new WriteableBitmap. With copy false the
        /// given array itself becomes Pixels, so changes show through both ways, and Bitmap is
        /// null.
        /// </summary>
        public SilverlightBitmap(int width, int height, int[] pixels, bool copy)
        {
            if (pixels.Length != width * height)
            {
                throw new ArgumentException("Pixel count " + pixels.Length + " does not match " + width + "x" + height);
            }

            if (copy)
            {
                _bitmap = new WriteableBitmap(width, height);
                _pixels = _bitmap.Pixels;
                Buffer.BlockCopy(pixels, 0, _pixels, 0, pixels.Length * sizeof(int));
            }
            else
            {
                _pixels = pixels;
            }
            _width = width;
            _height = height;
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public int[] Pixels
        {
            get { return _pixels; }
        }

        public WriteableBitmap Bitmap
        {
            get { return _bitmap; }
        }

        /// <summary>
        /// A deep copy with its own WriteableBitmap.
        /// </summary>
        public object Clone()
        {
            return CloneDataOnly();
        }

        public int[] CloneData()
        {
            int[] copy = new int[_pixels.Length];
            Buffer.BlockCopy(_pixels, 0, copy, 0, _pixels.Length * sizeof(int));
            return copy;
        }

        /// <summary>
        /// A copy of the pixels in a new WriteableBitmap; nothing else is carried over.
        /// </summary>
        public SilverlightBitmap CloneDataOnly()
        {
            return new SilverlightBitmap(_width, _height, _pixels, true);
        }

        /// <summary>
        /// A transparent bitmap of the same size.
        /// </summary>
        public SilverlightBitmap CloneDimensionsOnly()
        {
            return new SilverlightBitmap(_width, _height);
        }

        public void Fill(int argb)
        {
            int[] pixels = _pixels;
            int len = pixels.Length;
            for (int i = 0; i < len; i++)
            {
                pixels[i] = argb;
            }
        }

        /// <summary>
        /// Fills the top half with color1 and the bottom half with color2.
        /// </summary>
        public void DuoFill(int color1, int color2)
        {
            int split = (_height / 2) * _width;
            int[] pixels = _pixels;
            int len = pixels.Length;
            for (int i = 0; i < split; i++)
            {
                pixels[i] = color1;
            }
            for (int i = split; i < len; i++)
            {
                pixels[i] = color2;
            }
        }
    }
}
