/*
 * Shifts each pixel's colour in CIE L*a*b*. The sRGB values are decoded to linear light through a
 * table built once. They are then turned into XYZ and Lab, offset by the three properties, and
 * taken back through the inverse steps. With all offsets at zero, a colour comes back close to
 * where it started.
 */
using System;

namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Moves every colour in CIE L*a*b* (sRGB, D65 white): Lightness is added to L* (0..100),
    /// GreenRed to a* and BlueYellow to b*.
    /// </summary>
    public class AdjustCieLABFilter : ColorEffectFilter
    {
        /// <summary>
        /// Linear light for each 8-bit sRGB value. It is shared by all instances and filled once by
        /// the static constructor.
        /// </summary>
        private static readonly double[] Linear = new double[256];

        static AdjustCieLABFilter()
        {
            for (int i = 0; i < 256; i++)
            {
                double c = i / 255.0;
                // sRGB decoding: values up to 0.04045 lie on the straight segment and the rest on
                // the 2.4 power curve, so 0 maps to 0 and 255 maps to 1.
                Linear[i] = c <= 0.04045 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
            }
        }

        public AdjustCieLABFilter()
        {
            Lightness = 5;
            GreenRed = 0;
            BlueYellow = 15;
        }

        public double Lightness { get; set; }
        public double GreenRed { get; set; }
        public double BlueYellow { get; set; }

        protected override int MapColor(int r, int g, int b, int x, int y)
        {
            double l, a, bb;
            ToLab(r, g, b, out l, out a, out bb);
            return FromLab(l + Lightness, a + GreenRed, bb + BlueYellow);
        }

        private static void ToLab(int r, int g, int b, out double l, out double a, out double bb)
        {
            double lr = Linear[r], lg = Linear[g], lb = Linear[b];
            // Linear RGB goes to XYZ through the sRGB matrix, with X and Z divided by the D65
            // white. White therefore gives fx = fy = fz = 1, L* = 100 and a* = b* = 0.
            double fx = F((0.4124 * lr + 0.3576 * lg + 0.1805 * lb) / 0.95047);
            double fy = F(0.2126 * lr + 0.7152 * lg + 0.0722 * lb);
            double fz = F((0.0193 * lr + 0.1192 * lg + 0.9505 * lb) / 1.08883);
            l = 116 * fy - 16;
            a = 500 * (fx - fy);
            bb = 200 * (fy - fz);
        }

        private static int FromLab(double l, double a, double bb)
        {
            // Undoes ToLab step by step. The result can leave 0..255: white with Lightness 5 gives
            // L* = 105, and red comes out near 270. Such values go to Rgb as they are.
            double fy = (l + 16) / 116;
            double xx = 0.95047 * FInverse(fy + a / 500);
            double yy = FInverse(fy);
            double zz = 1.08883 * FInverse(fy - bb / 200);
            return Rgb(Gamma(3.2406 * xx - 1.5372 * yy - 0.4986 * zz), Gamma(-0.9689 * xx + 1.8758 * yy + 0.0415 * zz),
                Gamma(0.0557 * xx - 0.2040 * yy + 1.0570 * zz));
        }

        private static double F(double t)
        {
            // Cube root above (6/29)³ = 216/24389 and a straight line below it. FInverse mirrors
            // both branches, with 6/29 as its threshold.
            return t > 216.0 / 24389 ? Math.Pow(t, 1.0 / 3) : (24389.0 / 27 * t + 16) / 116;
        }

        private static double FInverse(double t)
        {
            return t > 6.0 / 29 ? t * t * t : (116 * t - 16) * 27 / 24389;
        }

        private static double Gamma(double c)
        {
            // Encodes linear light back to sRGB and scales it to 0..255, without rounding or
            // clamping.
            c = c <= 0.0031308 ? 12.92 * c : 1.055 * Math.Pow(Math.Max(c, 0), 1 / 2.4) - 0.055;
            return c * 255;
        }
    }
}
