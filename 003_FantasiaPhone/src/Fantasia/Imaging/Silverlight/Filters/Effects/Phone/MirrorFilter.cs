using System.Windows.Controls;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Reflects one half of the picture onto the other: Horizontal puts the left half's mirror
    /// image on the right, Vertical the top half's on the bottom.
    /// </summary>
    public class MirrorFilter : SilverlightFilter
    {
        public MirrorFilter()
        {
            Orientation = Orientation.Horizontal;
        }

        public Orientation Orientation { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int sx = x;
                    int sy = y;
                    if (Orientation == Orientation.Horizontal && x >= width / 2)
                    {
                        sx = width - 1 - x;
                    }
                    else if (Orientation == Orientation.Vertical && y >= height / 2)
                    {
                        sy = height - 1 - y;
                    }
                    // The kept half comes first in the array, so its pixels are still unchanged
                    // when the other half reads them.
                    target[y * width + x] = source[sy * width + sx];
                }
            }
        }
    }
}
