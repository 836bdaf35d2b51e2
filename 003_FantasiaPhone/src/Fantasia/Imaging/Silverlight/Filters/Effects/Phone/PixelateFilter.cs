/*
 * Averages disjoint square cells one after another. A cell's sums are complete before that cell is
 * written, and cells never overlap. The result is therefore the same even if source and target are
 * one array.
 */
namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Cuts the picture into squares of CellSize pixels from the top left and fills each square
    /// with its average colour.
    /// </summary>
    public class PixelateFilter : SilverlightFilter
    {
        public PixelateFilter()
        {
            CellSize = 12;
        }

        public int CellSize { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int width = Width;
            int height = Height;
            // CellSize below 2 gives cells of one pixel, which copies the picture unchanged.
            int size = CellSize > 1 ? CellSize : 1;
            for (int top = 0; top < height; top += size)
            {
                // The last row and column of cells are cut at the edge: width 100 with size 12
                // gives eight full cells and one cell 4 wide.
                int bottom = top + size < height ? top + size : height;
                for (int left = 0; left < width; left += size)
                {
                    int right = left + size < width ? left + size : width;
                    // Long sums keep large cells from overflowing.
                    long sa = 0, sr = 0, sg = 0, sb = 0;
                    for (int y = top; y < bottom; y++)
                    {
                        for (int x = left; x < right; x++)
                        {
                            int p = source[y * width + x];
                            sa += (p >> 24) & 0xff; sr += (p >> 16) & 0xff; sg += (p >> 8) & 0xff; sb += p & 0xff;
                        }
                    }
                    // n is the real cell area, so cut cells still average correctly.
                    int n = (bottom - top) * (right - left);
                    int average = (int)(sa / n << 24 | sr / n << 16 | sg / n << 8 | sb / n);
                    for (int y = top; y < bottom; y++)
                    {
                        for (int x = left; x < right; x++)
                        {
                            target[y * width + x] = average;
                        }
                    }
                }
            }
        }
    }
}
