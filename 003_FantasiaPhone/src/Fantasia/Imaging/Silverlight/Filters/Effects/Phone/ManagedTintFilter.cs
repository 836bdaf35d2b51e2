using System.Windows.Media;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Tints toward FilterColor while keeping each pixel's luminance (the "color" blend mode):
    /// the colour is shifted to the pixel's luminance and, where that pushes a channel past 0 or
    /// 255, pulled toward grey at that luminance. Alpha is kept.
    /// </summary>
    public class ManagedTintFilter : SilverlightFilter
    {
        /// <summary>
        /// The tinted colour (0x00RRGGBB) for every luminance 0..255; the result depends on the
        /// pixel only through its luminance.
        /// </summary>
        private readonly int[] _colorByLuminance = new int[256];

        public ManagedTintFilter()
        {
            FilterColor = Color.FromArgb(255, 255, 255, 255);
        }

        /// <summary>
        /// Only the red, green and blue of the colour are used.
        /// </summary>
        public Color FilterColor
        {
            set
            {
                int cr = value.R;
                int cg = value.G;
                int cb = value.B;
                int colorLum = Luminance(cr, cg, cb);

                for (int lum = 0; lum < 256; lum++)
                {
                    int d = lum - colorLum;
                    int r = cr + d;
                    int g = cg + d;
                    int b = cb + d;

                    // Clip toward grey at the same luminance.
                    int l = Luminance(r, g, b);
                    int min = r < g ? (r < b ? r : b) : (g < b ? g : b);
                    int max = r > g ? (r > b ? r : b) : (g > b ? g : b);
                    if (min < 0 && l != min)
                    {
                        r = l + (r - l) * l / (l - min);
                        g = l + (g - l) * l / (l - min);
                        b = l + (b - l) * l / (l - min);
                    }
                    if (max > 255 && max != l)
                    {
                        r = l + (r - l) * (255 - l) / (max - l);
                        g = l + (g - l) * (255 - l) / (max - l);
                        b = l + (b - l) * (255 - l) / (max - l);
                    }

                    _colorByLuminance[lum] = Clamp(r) << 16 | Clamp(g) << 8 | Clamp(b);
                }
            }
        }

        /// <summary>
        /// 0.30 R + 0.59 G + 0.11 B in 8-bit fixed point.
        /// </summary>
        private static int Luminance(int r, int g, int b)
        {
            return (77 * r + 151 * g + 28 * b) >> 8;
        }

        private static int Clamp(int v)
        {
            if (v < 0) return 0;
            if (v > 255) return 255;
            return v;
        }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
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

                // Premultiplied luminance, un-premultiplied once instead of per channel.
                int lum = Luminance(r, g, b);
                if (a != 255)
                {
                    lum = lum * 255 / a;
                    if (lum > 255) lum = 255;
                }

                int c = _colorByLuminance[lum];
                if (a != 255)
                {
                    r = ((c >> 16) & 0xff) * a * 32897 >> 23;
                    g = ((c >> 8) & 0xff) * a * 32897 >> 23;
                    b = (c & 0xff) * a * 32897 >> 23;
                    c = r << 16 | g << 8 | b;
                }
                target[i] = a << 24 | c;
            }
        }
    }
}
