using System.Windows.Controls;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Shines the gradient on the picture as light (screen blend), left to right (Horizontal) or
    /// top to bottom (Vertical): the picture only gets lighter, most where the gradient is light.
    /// </summary>
    public class GradientLightFilter : GradientEffectFilter
    {
        public GradientLightFilter()
            : base(Stop(0, 255, 170, 60), Stop(0.6f, 40, 0, 40), Stop(1, 0, 0, 0))
        {
            Orientation = Orientation.Horizontal;
        }

        public Orientation Orientation { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            int c = TableAt(Orientation, x, y);
            return Rgb(SpatialFilterHelper.Screen(r, (c >> 16) & 0xff), SpatialFilterHelper.Screen(g, (c >> 8) & 0xff), SpatialFilterHelper.Screen(b, c & 0xff));
        }
    }
}
