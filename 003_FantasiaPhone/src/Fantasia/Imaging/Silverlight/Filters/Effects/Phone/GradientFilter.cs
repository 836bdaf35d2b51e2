using System.Windows.Controls;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Lays the gradient across the picture, left to right (Horizontal) or top to bottom
    /// (Vertical), at Opacity (0..1).
    /// </summary>
    public class GradientFilter : GradientEffectFilter
    {
        public GradientFilter()
            : base(Stop(0, 32, 96, 192), Stop(1, 255, 160, 64))
        {
            Opacity = 0.5;
            Orientation = Orientation.Horizontal;
        }

        public Orientation Orientation { get; set; }
        public double Opacity { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int c = TableAt(Orientation, x, y);
            return Rgb(r + (((c >> 16) & 0xff) - r) * Opacity, g + (((c >> 8) & 0xff) - g) * Opacity, b + ((c & 0xff) - b) * Opacity);
        }
    }
}
