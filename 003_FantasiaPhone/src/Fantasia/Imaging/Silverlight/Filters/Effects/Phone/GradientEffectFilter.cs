using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Base of the effects that take a gradient: the stops (in any order, offsets outside 0..1
    /// clamped) are turned into a table of 256 colours along the gradient.
    /// </summary>
    public abstract class GradientEffectFilter : ColorEffectFilter
    {
        private List<GradientInfo> _gradients;

        /// <summary>
        /// The gradient's colour at each 0..255 step along it (0x00RRGGBB).
        /// </summary>
        protected readonly int[] Table = new int[256];

        /// <summary>
        /// The stops sorted by offset.
        /// </summary>
        protected GradientInfo[] Stops;

        protected GradientEffectFilter(params GradientInfo[] stops)
        {
            Gradients = stops.ToList();
        }

        public List<GradientInfo> Gradients
        {
            get { return _gradients; }
            set
            {
                _gradients = value;
                Stops = value.OrderBy(stop => stop.Offset).ToArray();
                for (int i = 0; i < 256; i++)
                {
                    Table[i] = ColorAt(i / 255f);
                }
            }
        }

        private int ColorAt(float offset)
        {
            if (Stops.Length == 0)
            {
                return 0;
            }
            int next = 0;
            while (next < Stops.Length && Stops[next].Offset < offset)
            {
                next++;
            }
            if (next == 0 || next == Stops.Length)
            {
                Color c = Stops[next == 0 ? 0 : Stops.Length - 1].Color;
                return c.R << 16 | c.G << 8 | c.B;
            }

            GradientInfo from = Stops[next - 1], to = Stops[next];
            float t = (offset - from.Offset) / (to.Offset - from.Offset);
            return Rgb(from.Color.R + (to.Color.R - from.Color.R) * t, from.Color.G + (to.Color.G - from.Color.G) * t,
                from.Color.B + (to.Color.B - from.Color.B) * t);
        }

        /// <summary>
        /// The table's colour at x, y, the gradient laid left to right (Horizontal) or top to
        /// bottom (Vertical) across the picture.
        /// </summary>
        protected int TableAt(Orientation orientation, int x, int y)
        {
            return Table[orientation == Orientation.Horizontal ? x * 255 / System.Math.Max(1, Width - 1) : y * 255 / System.Math.Max(1, Height - 1)];
        }

        protected static GradientInfo Stop(float offset, byte r, byte g, byte b)
        {
            return new GradientInfo(offset, Color.FromArgb(255, r, g, b));
        }
    }
}
