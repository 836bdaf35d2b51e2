using System.Windows.Media;
using Fantasia.Imaging.Silverlight.Utilities;

namespace FantasiaPhone
{
    /// <summary>
    /// A colour with the place it was picked on the colour wheel and the fine picker.
    /// </summary>
    public class ColorInfo
    {
        public Color Color;
        public int X;
        public int Y;
        public int FineX;
        public int FineY;

        public ColorInfo(Color color)
        {
            SetColor(color);
        }

        /// <summary>
        /// Takes a colour picked elsewhere and finds its place on the wheel and the fine picker.
        /// </summary>
        public void SetColor(Color color)
        {
            Color = color;
            ColorHelper.GetWheelCoordinatesFromColor(color.R, color.G, color.B, out X, out Y, out FineX, out FineY);
        }
    }
}
