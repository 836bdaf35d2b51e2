namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Black and white only: white where the luminance reaches Level, black elsewhere.
    /// </summary>
    public class ThresholdFilter : ColorEffectFilter
    {
        public ThresholdFilter()
        {
            Level = 128;
        }

        public int Level { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            return Luminance(r, g, b) >= Level ? 0xffffff : 0;
        }
    }
}
