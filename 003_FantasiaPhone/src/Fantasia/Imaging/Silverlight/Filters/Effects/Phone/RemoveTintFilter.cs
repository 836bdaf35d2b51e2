namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Removes a colour cast (grey world): each channel is scaled so the picture's average colour
    /// becomes a neutral grey of the same luminance.
    /// </summary>
    public class RemoveTintFilter : ColorEffectFilter
    {
        private double _red, _green, _blue;

        protected override void Prepare(int[] source)
        {
            double r = 0, g = 0, b = 0;
            foreach (int p in source)
            {
                r += (p >> 16) & 0xff;
                g += (p >> 8) & 0xff;
                b += p & 0xff;
            }
            double grey = 0.3 * r + 0.59 * g + 0.11 * b;
            _red = r > 0 ? grey / r : 1;
            _green = g > 0 ? grey / g : 1;
            _blue = b > 0 ? grey / b : 1;
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            return Rgb(r * _red, g * _green, b * _blue);
        }
    }
}
