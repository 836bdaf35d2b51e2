/*
 * Each channel is scaled to 0..1, then shifted and stretched by Tone. It is pulled toward or away
 * from the pixel's luminance, and finally clamped and gamma-corrected by Correct.
 */
using System;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Brightness (added, -1..1 of the range), contrast (around mid grey), saturation (around the
    /// pixel's luminance) and gamma, in that order.
    /// </summary>
    public class BrightContSatGammaFilter : ColorEffectFilter
    {
        public BrightContSatGammaFilter()
        {
            Brightness = 0.05;
            Contrast = 1.2;
            Saturation = 1.2;
            Gamma = 1;
        }

        public double Brightness { get; set; }
        public double Contrast { get; set; }
        public double Saturation { get; set; }
        public double Gamma { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            double fr = Tone(r), fg = Tone(g), fb = Tone(b);
            // Luminance weights are 0.3, 0.59 and 0.11. Saturation 1 leaves the channels as they
            // are, and 0 makes the pixel grey.
            double lum = 0.3 * fr + 0.59 * fg + 0.11 * fb;
            fr = lum + (fr - lum) * Saturation;
            fg = lum + (fg - lum) * Saturation;
            fb = lum + (fb - lum) * Saturation;
            return Rgb(Correct(fr), Correct(fg), Correct(fb));
        }

        private double Tone(int v)
        {
            // With the defaults, v = 128 gives (0.502 + 0.05 - 0.5) * 1.2 + 0.5 ≈ 0.562.
            return (v / 255.0 + Brightness - 0.5) * Contrast + 0.5;
        }

        private double Correct(double v)
        {
            // Clamping first keeps Math.Pow away from negative bases, which give NaN with a
            // fractional exponent.
            return Math.Pow(Math.Min(Math.Max(v, 0), 1), 1 / Gamma) * 255;
        }
    }
}
