using System.Windows.Media;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Overlay blend of FilterColor over the photo, per channel: where the photo is dark the
    /// colour is multiplied in (2*p*c), where it is light it is screened in, so shadows and
    /// highlights survive. Alpha is kept.
    /// </summary>
    public class ManagedOverlayColorFilter : SilverlightFilter
    {
        // Blended value of each channel for every photo value 0..255.
        private readonly byte[] _red = new byte[256];
        private readonly byte[] _green = new byte[256];
        private readonly byte[] _blue = new byte[256];

        public ManagedOverlayColorFilter()
        {
            FilterColor = Color.FromArgb(255, 128, 128, 128);
        }

        /// <summary>
        /// Only the red, green and blue of the colour are used; mid grey leaves the photo as it
        /// is.
        /// </summary>
        public Color FilterColor
        {
            set
            {
                FillTable(_red, value.R);
                FillTable(_green, value.G);
                FillTable(_blue, value.B);
            }
        }

        private static void FillTable(byte[] table, int c)
        {
            for (int p = 0; p < 256; p++)
            {
                int v;
                if (p < 128)
                {
                    v = 2 * p * c / 255;
                }
                else
                {
                    v = 255 - 2 * (255 - p) * (255 - c) / 255;
                }
                table[p] = (byte)v;
            }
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

                if (a == 255)
                {
                    target[i] = unchecked((int)0xff000000) | _red[r] << 16 | _green[g] << 8 | _blue[b];
                    continue;
                }

                // Blend on the straight colour, then premultiply again.
                r = _red[Unpremultiply(r, a)] * a * 32897 >> 23;
                g = _green[Unpremultiply(g, a)] * a * 32897 >> 23;
                b = _blue[Unpremultiply(b, a)] * a * 32897 >> 23;
                target[i] = a << 24 | r << 16 | g << 8 | b;
            }
        }

        private static int Unpremultiply(int c, int a)
        {
            c = c * 255 / a;
            return c > 255 ? 255 : c;
        }
    }
}
