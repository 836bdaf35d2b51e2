using System;
using System.Windows.Media;
using FantasiaPhone;

namespace Fantasia.Imaging.Silverlight.Utilities
{
    public static class ColorHelper
    {
        // Geometry of CustomWheelColorPicker: a 291 x 291 wheel bitmap with a disk of radius 139
        // around its centre, and a fine area 291 wide and 96 high.
        private const int WHEEL_SIZE = 291;
        private const int WHEEL_RADIUS = 139;
        private const int WHEEL_FINE_HEIGHT = 96;

        /// <summary>
        /// Packs the colour as straight (not premultiplied) 0xAARRGGBB.
        /// </summary>
        public static int IntFromColor(Color color)
        {
            return color.A << 24 | color.R << 16 | color.G << 8 | color.B;
        }

        /// <summary>
        /// Inputs 0..1; h comes out in degrees 0..360, s and v 0..1. Greys get hue 0.
        /// </summary>
        public static void ConvertRgbToHsv(float r, float g, float b, out float h, out float s, out float v)
        {
            float max = Math.Max(r, Math.Max(g, b));
            float min = Math.Min(r, Math.Min(g, b));
            float delta = max - min;

            v = max;
            s = max > 0 ? delta / max : 0;

            if (delta <= 0)
            {
                h = 0;
                return;
            }

            if (max == r)
            {
                h = 60 * ((g - b) / delta);
            }
            else if (max == g)
            {
                h = 60 * ((b - r) / delta + 2);
            }
            else
            {
                h = 60 * ((r - g) / delta + 4);
            }
            if (h < 0)
            {
                h += 360;
            }
        }

        /// <summary>
        /// Hue in degrees (any value, wrapped to 0..360), s and v 0..1; the colour is opaque.
        /// </summary>
        public static Color ConvertHsvToRgb(float h, float s, float v)
        {
            float r, g, b;
            HsvToRgb(h, s, v, out r, out g, out b);
            return Color.FromArgb(255, ToByte(r), ToByte(g), ToByte(b));
        }

        /// <summary>
        /// The colour with its hue turned by hueShiftDeg and its HSL saturation and lightness
        /// moved by satDelta and lightDelta (0..1 scales, results clamped). Alpha is kept.
        /// </summary>
        public static Color DeriveColor(Color color, float hueShiftDeg, float satDelta, float lightDelta)
        {
            float r = color.R / 255f;
            float g = color.G / 255f;
            float b = color.B / 255f;

            float max = Math.Max(r, Math.Max(g, b));
            float min = Math.Min(r, Math.Min(g, b));
            float l = (max + min) / 2;
            float delta = max - min;
            float s = 0;
            float h = 0;
            if (delta > 0)
            {
                s = l > 0.5f ? delta / (2 - max - min) : delta / (max + min);
                float hsvS, hsvV;
                ConvertRgbToHsv(r, g, b, out h, out hsvS, out hsvV);
            }

            h += hueShiftDeg;
            s = Clamp01(s + satDelta);
            l = Clamp01(l + lightDelta);

            // HSL back to RGB through the chroma.
            float c = (1 - Math.Abs(2 * l - 1)) * s;
            float m = l - c / 2;
            HueToRgb(h, c, out r, out g, out b);

            return Color.FromArgb(color.A, ToByte(r + m), ToByte(g + m), ToByte(b + m));
        }

        /// <summary>
        /// The fully saturated, full brightness colour of a hue in degrees. Any hue is accepted
        /// and wrapped, so -90 gives the same as 270.
        /// </summary>
        public static void HueToColor(float hueDeg, out int r, out int g, out int b)
        {
            float fr, fg, fb;
            HueToRgb(hueDeg, 1, out fr, out fg, out fb);
            r = ToByte(fr);
            g = ToByte(fg);
            b = ToByte(fb);
        }

        /// <summary>
        /// The opaque colour seen when the premultiplied pixel is drawn over the background
        /// colour.
        /// </summary>
        public static Color BlendPremuls(Color background, uint premultiplied)
        {
            uint a = premultiplied >> 24;
            uint inv = 255 - a;
            uint ra = a + (background.A * inv * 32897 >> 23);
            uint rr = ((premultiplied >> 16) & 0xff) + (background.R * inv * 32897 >> 23);
            uint rg = ((premultiplied >> 8) & 0xff) + (background.G * inv * 32897 >> 23);
            uint rb = (premultiplied & 0xff) + (background.B * inv * 32897 >> 23);
            return Color.FromArgb((byte)Math.Min(ra, 255), (byte)Math.Min(rr, 255), (byte)Math.Min(rg, 255), (byte)Math.Min(rb, 255));
        }

        /// <summary>
        /// The point of the line colour picker bitmap (Globals.Bitmaps.LineColorPicker) whose
        /// colour is nearest to the given one; the first such point when several tie.
        /// </summary>
        public static void GetLinePickerCoordinatesFromColor(byte r, byte g, byte b, out int x, out int y)
        {
            var picker = Globals.Bitmaps.LineColorPicker;
            int[] pixels = picker.Pixels;
            int width = picker.PixelWidth;
            int height = picker.PixelHeight;

            x = 0;
            y = 0;
            int best = int.MaxValue;
            int i = 0;
            for (int py = 0; py < height; py++)
            {
                for (int px = 0; px < width; px++)
                {
                    int p = pixels[i++];
                    int dr = ((p >> 16) & 0xff) - r;
                    int dg = ((p >> 8) & 0xff) - g;
                    int db = (p & 0xff) - b;
                    int dist = dr * dr + dg * dg + db * db;
                    if (dist < best)
                    {
                        best = dist;
                        x = px;
                        y = py;
                    }
                }
            }
        }

        /// <summary>
        /// The inverse of CustomWheelColorPicker.Color: a point on the wheel bitmap
        /// (Globals.BitmapColorWheel) and the fine picker position that give back the colour. The
        /// picker lightens the wheel colour toward white by fineY / 96 and then darkens it by
        /// fineX / 291, so fineX follows from the brightest channel, and the wheel point and
        /// fineY are the closest match for the colour brought back to full brightness.
        /// </summary>
        public static void GetWheelCoordinatesFromColor(byte r, byte g, byte b, out int x, out int y, out int fineX, out int fineY)
        {
            int center = WHEEL_SIZE / 2;
            x = center;
            y = center;
            fineY = 0;

            int max = Math.Max(r, Math.Max(g, b));
            if (max == 0)
            {
                fineX = WHEEL_SIZE - 1;
                return;
            }

            fineX = (int)Math.Round((1 - max / 255.0) * WHEEL_SIZE);
            if (fineX > WHEEL_SIZE - 1) fineX = WHEEL_SIZE - 1;

            // The colour at full brightness, measured from white.
            double tr = r * 255.0 / max - 255;
            double tg = g * 255.0 / max - 255;
            double tb = b * 255.0 / max - 255;

            int[] wheel = Globals.BitmapColorWheel.Pixels;
            double best = double.MaxValue;
            double bestKeep = 1;
            for (int py = center - WHEEL_RADIUS; py <= center + WHEEL_RADIUS; py++)
            {
                int ddy = py - center;
                for (int px = center - WHEEL_RADIUS; px <= center + WHEEL_RADIUS; px++)
                {
                    int ddx = px - center;
                    if (ddx * ddx + ddy * ddy > WHEEL_RADIUS * WHEEL_RADIUS)
                    {
                        continue;
                    }

                    int p = wheel[py * WHEEL_SIZE + px];
                    double wr = ((p >> 16) & 0xff) - 255;
                    double wg = ((p >> 8) & 0xff) - 255;
                    double wb = (p & 0xff) - 255;

                    // keep = 1 - fineY / 96 is the share of the wheel colour left after
                    // lightening; the least-squares choice, within what the fine area allows.
                    double norm = wr * wr + wg * wg + wb * wb;
                    double keep = norm > 0 ? (wr * tr + wg * tg + wb * tb) / norm : 1;
                    if (keep > 1) keep = 1;
                    if (keep < 1.0 / WHEEL_FINE_HEIGHT) keep = 1.0 / WHEEL_FINE_HEIGHT;

                    double er = wr * keep - tr;
                    double eg = wg * keep - tg;
                    double eb = wb * keep - tb;
                    double error = er * er + eg * eg + eb * eb;
                    if (error < best)
                    {
                        best = error;
                        bestKeep = keep;
                        x = px;
                        y = py;
                    }
                }
            }

            fineY = (int)Math.Round((1 - bestKeep) * WHEEL_FINE_HEIGHT);
            if (fineY > WHEEL_FINE_HEIGHT - 1) fineY = WHEEL_FINE_HEIGHT - 1;
        }

        /// <summary>
        /// HSV to RGB, all 0..1 except the hue in degrees.
        /// </summary>
        private static void HsvToRgb(float h, float s, float v, out float r, out float g, out float b)
        {
            float c = v * s;
            HueToRgb(h, c, out r, out g, out b);
            float m = v - c;
            r += m;
            g += m;
            b += m;
        }

        /// <summary>
        /// The pure hue scaled to chroma c (before the grey offset is added). The hue wraps, so
        /// negative values from Atan2 are fine.
        /// </summary>
        private static void HueToRgb(float h, float c, out float r, out float g, out float b)
        {
            h %= 360;
            if (h < 0)
            {
                h += 360;
            }
            float hp = h / 60;
            float x = c * (1 - Math.Abs(hp % 2 - 1));

            if (hp < 1) { r = c; g = x; b = 0; }
            else if (hp < 2) { r = x; g = c; b = 0; }
            else if (hp < 3) { r = 0; g = c; b = x; }
            else if (hp < 4) { r = 0; g = x; b = c; }
            else if (hp < 5) { r = x; g = 0; b = c; }
            else { r = c; g = 0; b = x; }
        }

        private static float Clamp01(float v)
        {
            if (v < 0) return 0;
            if (v > 1) return 1;
            return v;
        }

        private static byte ToByte(float v)
        {
            int i = (int)(v * 255 + 0.5f);
            if (i < 0) return 0;
            if (i > 255) return 255;
            return (byte)i;
        }
    }
}
