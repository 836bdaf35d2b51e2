namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// A pencil drawing: white paper with grey strokes where the brightness changes, darker the
    /// stronger the edge (times Gain). Colour is dropped.
    /// </summary>
    public class PencilSketchFilter : SilverlightFilter
    {
        public PencilSketchFilter()
        {
            Gain = 2;
        }

        public double Gain { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            int[] edges = SpatialFilterHelper.Edges(source, Width, Height);
            for (int i = 0; i < source.Length; i++)
            {
                int a = (source[i] >> 24) & 0xff;
                int grey = 255 - SpatialFilterHelper.Clamp((int)(edges[i] * Gain), 255);
                grey = grey * a / 255;
                target[i] = a << 24 | grey << 16 | grey << 8 | grey;
            }
        }
    }
}
