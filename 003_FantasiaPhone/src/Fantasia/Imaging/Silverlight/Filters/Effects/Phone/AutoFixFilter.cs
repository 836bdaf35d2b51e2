/*
 * Builds one lookup table per channel from the whole picture in Prepare, and MapColor then only
 * indexes those tables. Prepare must therefore have filled _levels before any pixel is mapped.
 * Each table is a linear stretch between the clipped low and high ends of that channel's
 * histogram.
 */
namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Automatic levels: each channel is stretched so that its darkest and lightest values (all
    /// but the outer half percent of the pixels) reach 0 and 255.
    /// </summary>
    public class AutoFixFilter : ColorEffectFilter
    {
        /// <summary>
        /// Index 0 is red, 1 green and 2 blue; channel c reads the byte at bit 16 - 8c.
        /// </summary>
        private readonly int[][] _levels = { new int[256], new int[256], new int[256] };

        protected override void Prepare(int[] source)
        {
            for (int channel = 0; channel < 3; channel++)
            {
                int[] histogram = new int[256];
                int count = 0;
                foreach (int p in source)
                {
                    int a = (p >> 24) & 0xff;
                    // Fully transparent pixels are skipped. Other pixels have each value
                    // multiplied by 255 and divided by alpha before it is counted.
                    if (a == 0) continue;
                    histogram[Clamp(((p >> (16 - channel * 8)) & 0xff) * 255 / a)]++;
                    count++;
                }

                // Clips half a percent at each end. With 10000 counted pixels, clip is 50, so if
                // bins 0, 1 and 2 hold 30, 15 and 10 pixels, low stops at 2.
                int clip = count / 200;
                int low = 0, high = 255, seen = 0;
                while (low < 255 && (seen += histogram[low]) <= clip) low++;
                seen = 0;
                while (high > 0 && (seen += histogram[high]) <= clip) high--;
                // A channel with no spread keeps the identity table instead of dividing by zero or
                // inverting.
                if (high <= low)
                {
                    low = 0;
                    high = 255;
                }

                for (int v = 0; v < 256; v++)
                {
                    // With low 2 and high 252, v = 127 maps to 125 * 255 / 250 = 127.
                    _levels[channel][v] = Clamp((v - low) * 255 / (high - low));
                }
            }
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            // Like the other MapColor overrides, the result carries only the 24 colour bits.
            return _levels[0][r] << 16 | _levels[1][g] << 8 | _levels[2][b];
        }
    }
}
