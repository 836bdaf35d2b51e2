using System.Windows.Media;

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
            Color = color;
        }

        public void SetColor(Color color)
        {
            Color = color;
        }
    }
}
