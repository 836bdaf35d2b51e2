/*
 * Builds a white thumbnail of a bitmap brush tip on first request and caches it, taking each
 * pixel's alpha from the tip's coverage.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Fantasia.Brushes;

namespace FantasiaPhone
{
    /// <summary>
    /// One bitmap brush tip.
    /// </summary>
    public class BrushTip
    {
        public OpacityBitmap Face;

        private WriteableBitmap _thumbnail;

        /// <summary>
        /// The tip drawn in white, its coverage as the alpha.
        /// </summary>
        public ImageSource Thumbnail
        {
            get
            {
                // Built only once, so replacing Face afterwards leaves the old thumbnail in place.
                if (_thumbnail == null)
                {
                    _thumbnail = new WriteableBitmap(Face.Width, Face.Height);
                    int[] pixels = _thumbnail.Pixels;
                    for (int i = 0; i < pixels.Length; i++)
                    {
                        int a = Face.Data[i];
                        // Premultiplied white at alpha a stores a in every channel, so coverage
                        // 128 becomes 0x80808080.
                        pixels[i] = (a << 24) | (a << 16) | (a << 8) | a;
                    }
                    _thumbnail.Invalidate();
                }
                return _thumbnail;
            }
        }
    }
}
