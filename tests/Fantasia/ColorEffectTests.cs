using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Filters;
using Fantasia.Imaging.Silverlight.Filters.Effects.Phone;
using Xunit;

namespace Tests.Fantasia
{
	public class ColorEffectTests
	{
		private const int W = 64, H = 48;

		/// <summary>
		/// A low-contrast, red-tinted picture: the top row a grey ramp, below it colours that change with x and y.
		/// </summary>
		private static readonly int[] Picture = Pixels((x, y) => y == 0 ? Rgb(60 + 2 * x, 60 + 2 * x, 60 + 2 * x) : Rgb(90 + 2 * x, 60 + 5 * y / 2, 190 - 2 * x));

		private static readonly int[] Grey = Pixels((x, y) => Rgb(160, 160, 160));

		private static int[] Pixels(Func<int, int, int> color)
		{
			return Enumerable.Range(0, W * H).Select(i => color(i % W, i / W)).ToArray();
		}

		private static int Rgb(int r, int g, int b)
		{
			return unchecked((int)0xFF000000) | r << 16 | g << 8 | b;
		}

		private static int R(int p) { return (p >> 16) & 0xff; }
		private static int G(int p) { return (p >> 8) & 0xff; }
		private static int B(int p) { return p & 0xff; }
		private static int Lum(int p) { return (77 * R(p) + 151 * G(p) + 28 * B(p)) >> 8; }
		private static int Chroma(int p) { return Math.Max(R(p), Math.Max(G(p), B(p))) - Math.Min(R(p), Math.Min(G(p), B(p))); }
		private static int Spread(int[] pixels) { return pixels.Max(Lum) - pixels.Min(Lum); }
		private static int Corner(int[] pixels) { return Lum(pixels[(H - 1) * W]); }
		private static int Centre(int[] pixels) { return Lum(pixels[H / 2 * W + W / 2]); }

		private static double HueDistance(double a, double b)
		{
			double d = Math.Abs(a - b) % 360;
			return Math.Min(d, 360 - d);
		}

		private static int[] Apply(SilverlightFilter filter, int[] pixels)
		{
			return filter.Apply(new SilverlightBitmap(W, H, pixels, true)).Pixels;
		}

		[Fact]
		public void EachEffectTurnsTheKnownPictureIntoWhatItsNameSays()
		{
			var p = Picture;
			var onPicture = new List<(SilverlightFilter, Func<int[], bool>)>
			{
				(new AdjustCieLABFilter(), e => R(e[W - 1]) > B(e[W - 1]) && Lum(e[W - 1]) > Lum(p[W - 1])),
				(new AdjustRGBFilter(), e => Enumerable.Range(0, p.Length).All(i => R(e[i]) == Math.Min(255, R(p[i]) + 20) && G(e[i]) == G(p[i]) && B(e[i]) == Math.Max(0, B(p[i]) - 20))),
				(new AutoFixFilter(), e => new Func<int, int>[] { R, G, B }.All(c => e.Min(c) == 0 && e.Max(c) == 255)),
				(new BrightContSatGammaFilter(), e => Spread(e) > Spread(p) && Chroma(e[W * 20]) > Chroma(p[W * 20])),
				(new ColorSelectFilter(), e => e[H / 2 * W + W / 2] == p[H / 2 * W + W / 2] && Chroma(e[W]) <= 1 && Chroma(e[40 * W]) <= 1),
				(new ColorSwapFilter(), e => Enumerable.Range(0, p.Length).All(i => R(e[i]) == B(p[i]) && B(e[i]) == R(p[i]) && G(e[i]) == G(p[i]))),
				(new ColorizeFilter(), e => e.Where(c => Chroma(c) > 10).All(c => HueDistance(Painting.Hue(c), 200) < 8)),
				(new CrossC41Filter(), e => B(e[0]) > R(e[0]) && R(e[W - 1]) > B(e[W - 1])),
				(new DramaticFilter(), e => Lum(e[0]) < Lum(p[0]) && Lum(e[W - 1]) > Lum(p[W - 1])),
				(new GradientFilter { Opacity = 1 }, e => e[W * 5] == Rgb(32, 96, 192) && e[W * 6 - 1] == Rgb(255, 160, 64)),
				(new GradientFilter { Opacity = 1, Orientation = Orientation.Vertical }, e => e[5] == Rgb(32, 96, 192) && e[(H - 1) * W + 5] == Rgb(255, 160, 64)),
				(new GradientLightFilter(), e => Enumerable.Range(0, p.Length).All(i => R(e[i]) >= R(p[i]) && G(e[i]) >= G(p[i]) && B(e[i]) >= B(p[i])) && R(e[W]) > R(p[W])),
				(new GradientMapFilter(), e => Enumerable.Range(0, p.Length).GroupBy(i => Lum(p[i])).All(same => same.Select(i => e[i]).Distinct().Count() == 1)),
				(new GradientThresholdFilter(), e => e.Distinct().All(c => new[] { Rgb(30, 30, 80), Rgb(200, 60, 60), Rgb(250, 220, 150) }.Contains(c)) && e.Distinct().Count() > 1),
				(new LifelikeColorsFilter(), e => Enumerable.Range(0, W).All(x => Chroma(e[x]) == 0) && Chroma(e[W * 20]) > Chroma(p[W * 20])),
				(new NegativeFilter(), e => Enumerable.Range(0, p.Length).All(i => (e[i] & 0xffffff) == (~p[i] & 0xffffff))),
				(new OldPhotoFilter(), e => e.All(c => HueDistance(Painting.Hue(c), 33) < 12) && Spread(e) < Spread(p)),
				(new OverlayLightFilter(), e => Enumerable.Range(0, p.Length).All(i => Lum(e[i]) >= Lum(p[i])) && Lum(e[W * 24]) - Lum(p[W * 24]) > Lum(e[W * 25 - 1]) - Lum(p[W * 25 - 1])),
				(new PortaFilter(), e => e.Min(Lum) > p.Min(Lum) && Spread(e) < Spread(p)),
				(new RecolorFilter(), e => Enumerable.Range(0, p.Length).Where(i => Chroma(p[i]) > 40).All(i => HueDistance(Painting.Hue(e[i]), Painting.Hue(p[i]) + 120) < 6)),
				(new RemoveTintFilter(), e => Math.Abs(e.Average(R) - e.Average(G)) < 2 && Math.Abs(e.Average(B) - e.Average(G)) < 2),
				(new SepiaFilter(), e => e.All(c => HueDistance(Painting.Hue(c), 30) < 6)),
				(new SimulatedHdrFilter(), e => Lum(e[0]) > Lum(p[0])),
				(new SoftLightFilter(), e => Lum(e[0]) < Lum(p[0]) && Lum(e[W - 1]) > Lum(p[W - 1])),
				(new SolarizeFilter(), e => Enumerable.Range(0, p.Length).All(i => new Func<int, int>[] { R, G, B }.All(c => c(e[i]) == (c(p[i]) < 128 ? c(p[i]) : 255 - c(p[i]))))),
				(new ThresholdFilter(), e => e.Distinct().OrderBy(c => c).SequenceEqual(new[] { Rgb(0, 0, 0), Rgb(255, 255, 255) })),
				(new VintageFilter(), e => e.Min(Lum) > p.Min(Lum) && R(e[W / 2]) > B(e[W / 2])),
			};
			var onGrey = new List<(SilverlightFilter, Func<int[], bool>)>
			{
				(new LomoFilter(), e => Corner(e) < Centre(e) / 2),
				(new OverlayGrungeFilter(), e => e.Distinct().Count() > 20),
				(new SpotlightFilter(), e => Centre(e) == 160 && Corner(e) < 40),
				(new VignetteFilter(), e => Centre(e) == 160 && Corner(e) < 80),
				(new VignetteFilter { White = true }, e => Centre(e) == 160 && Corner(e) > 230),
				(new VignetteOverlayFilter(), e => Math.Abs(Centre(e) - 160) <= 1 && Corner(e) < 140),
			};

			foreach (var (filter, holds) in onPicture)
			{
				Assert.True(holds(Apply(filter, p)), filter.GetType().Name);
			}
			foreach (var (filter, holds) in onGrey)
			{
				Assert.True(holds(Apply(filter, Grey)), filter.GetType().Name);
			}
		}
	}
}
