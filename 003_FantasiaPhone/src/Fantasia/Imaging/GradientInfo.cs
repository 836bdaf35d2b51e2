using System.Windows.Media;

namespace Fantasia.Imaging
{
    /// <summary>
    /// One stop of a gradient: its place from 0 to 1 along the gradient and its colour.
    /// </summary>
    public class GradientInfo
    {
        public GradientInfo(float offset, Color color)
        {
            Offset = offset;
            Color = color;
        }

        public float Offset { get; set; }
        public Color Color { get; set; }
    }
}
