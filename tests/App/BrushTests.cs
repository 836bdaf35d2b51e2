using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.App
{
	/// <summary>
	/// Brushes chosen in the brush panel and used through the start command on opened pictures.
	/// </summary>
	public class BrushTests : IDisposable
	{
		private readonly StartTests _start = new StartTests();

		public void Dispose()
		{
			_start.Dispose();
		}

		/// <summary>
		/// The input run on the picture opened, and the screen after it.
		/// </summary>
		private StbImageSharp.ImageResult Run(int width, int height, Func<int, int, (int, int, int)> color, string input)
		{
			Pictures.WriteJpeg(Path.Combine(_start._folder, "picture.jpg"), width, height, color);
			string output = _start.Start(StartTests.Open + input + "screen after.png\n");
			Assert.True(File.Exists(Path.Combine(_start._folder, "after.png")), output);
			return _start.Screen("after.png");
		}

		/// <summary>
		/// The rows of a column near a stroke that are not the grey picture.
		/// </summary>
		private static int Rows(StbImageSharp.ImageResult screen, int x, int y)
		{
			return Enumerable.Range(y - 80, 160).Select(r => Pictures.At(screen, x, r)).Count(p => Math.Abs(p.R - 128) + Math.Abs(p.G - 128) + Math.Abs(p.B - 128) > 3);
		}

		[Fact]
		public void SizeOpacityColourAndSpeedReachTheBrushWhenever()
		{
			// The size slider moved after the makeup, tint and eraser brushes have painted.
			var after = Run(480, 800, (x, y) => (128, 128, 128), "tap barBrush/rootPanel\ntap sliderSize/LayoutRoot 300 10\nback\ndrag frameRoot 60 700 420 700\nscreen painted.png\n" +
				StartTests.Brush(16) + "drag frameRoot 60 100 420 100\n" + StartTests.Brush(16, "tap sliderSize/LayoutRoot 400 10\n") + "drag frameRoot 60 240 420 240\n" +
				StartTests.Brush(17) + "drag frameRoot 60 360 420 360\n" + StartTests.Brush(17, "tap sliderSize/LayoutRoot 400 10\n") + "drag frameRoot 60 500 420 500\n" +
				StartTests.Brush(4) + "drag frameRoot 150 640 150 760\n" + StartTests.Brush(4, "tap sliderSize/LayoutRoot 10 10\n") + "drag frameRoot 300 640 300 760\n");
			Assert.InRange(Rows(after, 240, 240), 2 * Rows(after, 240, 100) + 1, 160);
			Assert.InRange(Rows(after, 240, 500), 2 * Rows(after, 240, 360) + 1, 160);
			var painted = _start.Screen("painted.png");
			Func<int, int> erased = left => Enumerable.Range(left, 120).Count(x => Pictures.At(painted, x, 700) != Pictures.At(after, x, 700));
			Assert.InRange(erased(240), 1, erased(90) / 2);

			// Highlighter and light at full opacity add the colour; HDR keeps its colour after the brush panel.
			after = Run(480, 800, (x, y) => x > 420 && y < 60 ? (40, 60, 200) : (128, 128, 128),
				StartTests.Brush(8, "tap sliderOpacity/LayoutRoot 480 10\n") + "drag frameRoot 60 150 420 150\n" + StartTests.Brush(9, "tap sliderOpacity/LayoutRoot 480 10\n") + "drag frameRoot 60 300 420 300\n" +
				StartTests.Brush(10) + "hold frameRoot 450 30 1000\ndrag frameRoot 60 450 420 450\ntap barBrush/rootPanel\nback\ndrag frameRoot 60 600 420 600\n");
			Assert.InRange(Pictures.At(after, 240, 150).G, 100, 255);
			Assert.InRange(Pictures.At(after, 240, 300).G, 100, 255);
			// How often the brush went over a pixel varies with the finger's timing: a pixel as green and blue as one of the
			// first stroke's must be as red too (give or take the picture's JPEG noise).
			var first = Enumerable.Range(100, 280).Select(x => Pictures.At(after, x, 450)).ToList();
			var matched = Enumerable.Range(100, 280).Select(x => Pictures.At(after, x, 600)).Where(p => first.Any(f => f.G == p.G && f.B == p.B)).ToList();
			Assert.NotEmpty(matched);
			Assert.All(matched, p => Assert.Contains(first, f => f.G == p.G && f.B == p.B && Math.Abs(f.R - p.R) <= 2));

			// The brush panel's sample of the squares, twisted squares and old pen brushes is on black for a light colour
			// and half on grey for a dark one.
			after = Run(480, 800, (x, y) => y < 400 ? (255, 255, 255) : (0, 0, 0), "hold frameRoot 240 200 1000\ntap barBrush/rootPanel\ntap listBrush/panelRoot/12\nwait 300\nscreen squares.png\n" +
				"tap listBrush/panelRoot/13\nwait 300\nscreen twisted.png\nback\nhold frameRoot 240 600 1000\ntap barBrush/rootPanel\ntap listBrush/panelRoot/18\nwait 300\n");
			Assert.Equal((0, 0, 0), Pictures.At(_start.Screen("squares.png"), 80, 90));
			Assert.Equal((0, 0, 0), Pictures.At(_start.Screen("twisted.png"), 80, 90));
			Assert.Equal((0x88, 0x88, 0x88), Pictures.At(after, 80, 90));

			// Fairy lights with both speed sliders at their right end before the first stroke stay near it.
			after = Run(480, 800, (x, y) => (0, 0, 0), StartTests.Brush(11, "tap sliderPrimary/LayoutRoot 479 10\ntap sliderSecondary/LayoutRoot 479 10\n") + "drag frameRoot 60 400 420 400\nwait 1300\n");
			Assert.Equal(0, Enumerable.Range(0, 800).Where(y => Math.Abs(y - 400) > 40).Sum(y => Enumerable.Range(0, 480).Count(x => Pictures.At(after, x, y) != (0, 0, 0))));
		}
	}
}
