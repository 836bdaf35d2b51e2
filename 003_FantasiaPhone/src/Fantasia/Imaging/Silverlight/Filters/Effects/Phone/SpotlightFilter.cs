using System;
using System.Windows;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A spotlight at Center (0..1 of the picture's width and height): inside Radius (a fraction
    /// of half the picture's diagonal) the picture stays lit, outside it falls off softly to
    /// Darkness (the fraction of light left).
    /// </summary>
    public class SpotlightFilter : ColorEffectFilter
    {
        public SpotlightFilter()
        {
            Center = new Point(0.5, 0.5);
            Radius = 0.35;
            Darkness = 0.2;
        }

        public Point Center { get; set; }
        public double Radius { get; set; }
        public double Darkness { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            double t = Math.Min(1, Math.Max(0, (DistanceFrom(x, y, Center.X, Center.Y) - Radius) / (Radius * 0.6)));
            double light = 1 - (1 - Darkness) * t * t * (3 - 2 * t);
            return Rgb(r * light, g * light, b * light);
        }
    }
}
