using System;
using System.Windows;
using Fantasia.Imaging.Silverlight.Utilities;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Keeps the colours near the hue of the picture at Position (0..1 of its width and height)
    /// and turns every other colour grey; HueRange is how far (degrees) a hue may be and still be
    /// kept, with a soft edge as wide again.
    /// </summary>
    public class ColorSelectFilter : ColorEffectFilter
    {
        private float _hue;

        public ColorSelectFilter()
        {
            Position = new Point(0.5, 0.5);
            HueRange = 25;
        }

        public Point Position { get; set; }
        public double HueRange { get; set; }

        protected override void Prepare(int[] source)
        {
            int x = Math.Min(Width - 1, Math.Max(0, (int)(Position.X * Width)));
            int y = Math.Min(Height - 1, Math.Max(0, (int)(Position.Y * Height)));
            int p = source[y * Width + x];
            float s, v;
            ColorHelper.ConvertRgbToHsv(((p >> 16) & 0xff) / 255f, ((p >> 8) & 0xff) / 255f, (p & 0xff) / 255f, out _hue, out s, out v);
        }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            float h, s, v;
            ColorHelper.ConvertRgbToHsv(r / 255f, g / 255f, b / 255f, out h, out s, out v);
            double distance = Math.Abs(h - _hue);
            distance = Math.Min(distance, 360 - distance);
            double keep = s < 0.08 ? 0 : Math.Min(1, Math.Max(0, 2 - distance / HueRange));
            int lum = Luminance(r, g, b);
            return Rgb(lum + (r - lum) * keep, lum + (g - lum) * keep, lum + (b - lum) * keep);
        }
    }
}
