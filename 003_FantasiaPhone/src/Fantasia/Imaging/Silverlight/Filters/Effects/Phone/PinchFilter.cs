using System;
using System.Windows;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Squeezes the picture toward Center: within Radius every pixel takes the picture from
    /// farther out, so what is there moves inward, most at the middle.
    /// </summary>
    public class PinchFilter : SilverlightFilter
    {
        public PinchFilter()
        {
            Center = new Point(0.5, 0.5);
            Radius = 0.4;
            Strength = 0.6;
        }

        /// <summary>
        /// As fractions of the picture's width and height.
        /// </summary>
        public Point Center { get; set; }

        /// <summary>
        /// As a fraction of the picture's shorter side.
        /// </summary>
        public double Radius { get; set; }

        /// <summary>
        /// 0 leaves the picture as it is.
        /// </summary>
        public double Strength { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            SpatialFilterHelper.RadialWarp(source, target, Width, Height, Center.X * (Width - 1), Center.Y * (Height - 1),
                Radius * Math.Min(Width, Height), 1 / (1 + Strength));
        }
    }
}
