/*
 * Draws each stroke segment as one antialiased line from the previous point to the current one, at
 * a fixed opacity of 120, in the colour packed by the Color setter.
 */
using System;
using System.Windows.Media;
using Fantasia.Imaging.Silverlight.Utilities;

namespace Fantasia.Brushes
{
    public class OldPenBrush : ProceduralBrush, IColorBrush
    {
        #region Private Fields

        private Color _color = new Color { A = 255, R = 0, G = 255, B = 0 };
        private int _r;
        private int _g;
        private int _b;
        private uint _srb;
        private uint _sg;

        #endregion

        #region Constructors

        public OldPenBrush()
        {
            SupportsReset = false;
            MaximumStrokeLengthSquared = Int32.MaxValue;
        }

        #endregion

        #region Overrides

        public override Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                _r = value.R;
                _g = value.G;
                _b = value.B;
                // Packs red and blue into one word and keeps green alone, the form
                // DrawingHelper.AALine takes; for example, R=0x40 and B=0x80 give _srb 0x00400080.
                _srb = (uint)((_r << 16) | _b);
                _sg = (uint)_g;
            }
        }

        public override void Stroke(float x, float y, float dx, float dy, float timeMsec)
        {
            DrawingHelper.AALine(_surface.Pixels, _surface.Width, _surface.Height,
                (short)_prevX, (short)_prevY, (short)x, (short)y, 120, _srb, _sg);
        }

        #endregion
    }
}
