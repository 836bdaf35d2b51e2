using System;

namespace Fantasia.Imaging.Silverlight.Filters
{
    /// <summary>
    /// Base of the per-pixel filters. A filter never changes the bitmap it is given: Apply and
    /// ApplyOnConstant both return a new bitmap.
    /// </summary>
    public abstract class SilverlightFilter
    {
        /// <summary>
        /// Filters compute pixels from source into target, both premultiplied ARGB32 of the same
        /// length. The two may be the same array, so a pixel is read before it is written.
        /// </summary>
        protected abstract void ApplyToPixels(int[] source, int[] target);

        /// <summary>
        /// The size of the picture ApplyToPixels works on, for filters that depend on where a
        /// pixel lies.
        /// </summary>
        protected int Width { get; private set; }
        protected int Height { get; private set; }

        /// <summary>
        /// The filtered image as a new bitmap of the same size as source.
        /// </summary>
        public SilverlightBitmap Apply(SilverlightBitmap source)
        {
            SilverlightBitmap result = new SilverlightBitmap(source.Width, source.Height);
            Width = source.Width;
            Height = source.Height;
            ApplyToPixels(source.Pixels, result.Pixels);
            return result;
        }

        /// <summary>
        /// Renders the filter on a fixed sample picture, for brush previews, instead of on source.
        /// The result is a new bitmap the size of constant: fillColor (ARGB, 0 for none) is laid
        /// under the picture so its transparent parts show that colour, and the filter runs over
        /// both. Source, the surface the brush works on, is not read (callers may pass null), and
        /// target, when given, receives the result instead of a new bitmap.
        /// </summary>
        public object ApplyOnConstant(SilverlightBitmap source, SilverlightBitmap constant, uint fillColor, SilverlightBitmap target)
        {
            if (target == null)
            {
                target = new SilverlightBitmap(constant.Width, constant.Height);
            }
            else if (target.Width != constant.Width || target.Height != constant.Height)
            {
                throw new ArgumentException("Target size differs from the constant picture");
            }

            int[] picture = constant.Pixels;
            int[] pixels = target.Pixels;
            int len = picture.Length;

            uint fa = fillColor >> 24;
            uint fr = ((fillColor >> 16) & 0xff) * fa * 32897 >> 23;
            uint fg = ((fillColor >> 8) & 0xff) * fa * 32897 >> 23;
            uint fb = (fillColor & 0xff) * fa * 32897 >> 23;

            for (int i = 0; i < len; i++)
            {
                // Premultiplied src-over of the picture on the (premultiplied) fill colour.
                uint p = (uint)picture[i];
                uint inv = 255 - (p >> 24);
                uint a = (p >> 24) + (fa * inv * 32897 >> 23);
                uint r = ((p >> 16) & 0xff) + (fr * inv * 32897 >> 23);
                uint g = ((p >> 8) & 0xff) + (fg * inv * 32897 >> 23);
                uint b = (p & 0xff) + (fb * inv * 32897 >> 23);
                pixels[i] = (int)(a << 24 | r << 16 | g << 8 | b);
            }

            Width = constant.Width;
            Height = constant.Height;
            ApplyToPixels(pixels, pixels);
            return target;
        }
    }
}
