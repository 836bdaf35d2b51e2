using System;
using System.Windows;
using System.Windows.Controls;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// The miniature look: a band through Center stays sharp and the picture blurs outside it,
    /// fully beyond another half band on each side. A Horizontal band runs across the picture,
    /// a Vertical one from top to bottom.
    /// </summary>
    public class TiltShiftFilter : SilverlightFilter
    {
        public TiltShiftFilter()
        {
            Center = new Point(0.5, 0.5);
            Orientation = Orientation.Horizontal;
            BandSize = 0.25;
            BlurRadius = 6;
        }

        /// <summary>
        /// As fractions of the picture's width and height.
        /// </summary>
        public Point Center { get; set; }

        public Orientation Orientation { get; set; }

        /// <summary>
        /// The sharp band's width as a fraction of the picture across it.
        /// </summary>
        public double BandSize { get; set; }

        public int BlurRadius { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            int[] blurred = new int[source.Length];
            SpatialFilterHelper.Blur(source, blurred, width, height, BlurRadius);

            bool horizontal = Orientation == Orientation.Horizontal;
            double middle = horizontal ? Center.Y * (height - 1) : Center.X * (width - 1);
            double half = Math.Max(1, BandSize * (horizontal ? height : width) / 2);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double d = Math.Abs((horizontal ? y : x) - middle) - half;
                    int t = d <= 0 ? 0 : (int)(Math.Min(1, d / half) * 256);
                    int i = y * width + x;
                    target[i] = SpatialFilterHelper.Mix(source[i], blurred[i], t);
                }
            }
        }
    }
}
