/*
 * Adds a fixed amount to each channel; the defaults raise red by 20 and lower blue by 20.
 */
namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Adds Red, Green and Blue (-255..255) to their channels.
    /// </summary>
    public class AdjustRGBFilter : ColorEffectFilter
    {
        public AdjustRGBFilter()
        {
            Red = 20;
            Green = 0;
            Blue = -20;
        }

        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }

        /// <summary>
        /// Sums can leave 0..255, for example r = 250 gives 270, and they go to Rgb unchanged.
        /// </summary>
        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            return Rgb(r + Red, g + Green, b + Blue);
        }
    }
}
