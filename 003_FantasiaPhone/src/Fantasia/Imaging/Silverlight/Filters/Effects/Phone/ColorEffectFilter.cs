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

                p = SpatialFilterHelper.Unpremultiply(p);
                int c = MapColor((p >> 16) & 0xff, (p >> 8) & 0xff, p & 0xff, i % width, i / width);
                target[i] = SpatialFilterHelper.Premultiply(a << 24 | (c & 0xffffff));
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
            return SpatialFilterHelper.Clamp(v, 255);
        }

        /// <summary>
        /// 0.30 R + 0.59 G + 0.11 B, 0..255.
        /// </summary>
        protected static int Luminance(int r, int g, int b)
        {
            return SpatialFilterHelper.Luminance(r << 16 | g << 8 | b);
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
        /// The luminance of every pixel blurred (SpatialFilterHelper.Blur) with about the spread
        /// of an average over the square of side 2 * radius + 1 around it.
        /// </summary>
        protected int[] BlurredLuminance(int[] source, int radius)
        {
            int[] lum = new int[source.Length];
            for (int i = 0; i < lum.Length; i++)
            {
                lum[i] = PixelLuminance(source[i]);
            }
            SpatialFilterHelper.Blur(lum, lum, Width, Height, (radius + 1) / 2);
            return lum;
        }
    }
}
