/*
 * Rotates hue through ColorHelper's HSV conversion. Hue plus HueShift can pass 360 and is handed
 * to ConvertHsvToRgb without wrapping.
 */
using Fantasia.Imaging.Silverlight.Utilities;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Turns every hue by HueShift degrees, keeping saturation and brightness.
    /// </summary>
    public class RecolorFilter : ColorEffectFilter
    {
        public RecolorFilter()
        {
            HueShift = 120;
        }

        public float HueShift { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            float h, s, v;
            ColorHelper.ConvertRgbToHsv(r / 255f, g / 255f, b / 255f, out h, out s, out v);
            // The mask drops the alpha byte and keeps the 24 colour bits.
            return ColorHelper.IntFromColor(ColorHelper.ConvertHsvToRgb(h + HueShift, s, v)) & 0xffffff;
        }
    }
}
