using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Fantasia;
using Fantasia.Brushes;
using Fantasia.Tools;
using FantasiaPhone;
using Xunit;

namespace Tests.Fantasia
{
	public class BrushToolTests
	{
		private const int Grey = unchecked((int)0xFF808080);
		private static readonly Point[] Zigzag = { new Point(20, 50), new Point(40, 52), new Point(60, 48), new Point(80, 50), new Point(60, 55), new Point(40, 45) };

		public BrushToolTests()
		{
			Globals.CurrentColor.SetColor(Color.FromArgb(255, 255, 0, 0));
		}

		private static ImageData Paint(BrushType type, Func<int, int, int> picture, params Point[] stroke)
		{
			var image = Painting.NewImage(100, 100, picture);
			AvailableTools.Brush.BrushType = type;
			Painting.Select(AvailableTools.Brush, image);
			Painting.Stroke(AvailableTools.Brush, stroke);
			return image;
		}

		private static int Brightness(Color c)
		{
			return c.R + c.G + c.B;
		}

		[Theory]
		[InlineData(BrushType.Paint)]
		[InlineData(BrushType.DirtyPaint)]
		[InlineData(BrushType.Tint)]
		[InlineData(BrushType.Makeup)]
		[InlineData(BrushType.EyeColorEyeliner)]
		public void ColourBrushesLayTheCurrentColour(BrushType type)
		{
			Color c = Painting.At(Paint(type, (x, y) => Grey, Zigzag), 50, 50);

			Assert.True(c.R > c.G + 10 && c.R > c.B + 10, type + " gave " + c);
		}

		[Theory]
		[InlineData(BrushType.Highlighter, 1)]
		[InlineData(BrushType.Light, 1)]
		[InlineData(BrushType.Dodge, 1)]
		[InlineData(BrushType.Burn, -1)]
		public void ExposureBrushesLightenOrDarken(BrushType type, int direction)
		{
			// The stroke starts over a transparent strip of the picture.
			Color c = Painting.At(Paint(type, (x, y) => x < 25 ? 0 : Grey, Zigzag), 50, 50);

			Assert.Equal(direction, Math.Sign(Brightness(c) - 3 * 0x80));
		}

		[Fact]
		public void HdrMapsTheColourThroughItsToneMap()
		{
			var image = Paint(BrushType.Hdr, (x, y) => Grey, Zigzag);

			Assert.NotEqual(Color.FromArgb(255, 0x80, 0x80, 0x80), Painting.At(image, 50, 50));
			Assert.Equal(Color.FromArgb(255, 0x80, 0x80, 0x80), Painting.At(image, 50, 95));
		}

		[Fact]
		public void SmudgeDragsPixelsAlongTheStroke()
		{
			int red = unchecked((int)0xFFFF0000), blue = unchecked((int)0xFF0000FF);
			var image = Paint(BrushType.Smudge, (x, y) => x < 50 ? red : blue, new Point(30, 50), new Point(45, 50), new Point(60, 50), new Point(75, 50));

			Assert.True(Painting.At(image, 62, 50).R > 0x20);
			Assert.Equal(blue, image.CommitSurface.Pixels[10 * 100 + 62]);
		}

		[Fact]
		public void EraserBringsTheOriginalBack()
		{
			var image = Paint(BrushType.Paint, (x, y) => Grey, Zigzag);
			Assert.NotEqual(Grey, image.CommitSurface.Pixels[50 * 100 + 50]);

			AvailableTools.Brush.BrushType = BrushType.Eraser;
			Painting.Select(AvailableTools.Brush, image);
			for (int i = 0; i < 5; i++)
			{
				Painting.Stroke(AvailableTools.Brush, Zigzag);
			}

			Color c = Painting.At(image, 50, 50);
			Assert.True(Math.Abs(c.R - 0x80) < 8 && Math.Abs(c.G - 0x80) < 8, "erased to " + c);
		}

		[Theory]
		[InlineData(BrushType.Sketch)]
		[InlineData(BrushType.Rainbow)]
		[InlineData(BrushType.AdvancedFur)]
		[InlineData(BrushType.BasicFurball)]
		[InlineData(BrushType.OldPen)]
		[InlineData(BrushType.Squares)]
		[InlineData(BrushType.TwistedSquares)]
		public void LineBrushesDrawUpToTheReleasePoint(BrushType type)
		{
			var image = Paint(type, (x, y) => Grey, new Point(10, 50), new Point(90, 50));

			Assert.True(image.CommitSurface.Pixels.Count(p => p != Grey) > 40);
			int reach = Enumerable.Range(0, 100 * 100).Where(i => image.CommitSurface.Pixels[i] != Grey).Max(i => i % 100);
			Assert.True(reach >= 89, type + " reached x " + reach);
		}

		[Fact]
		public void RainbowChangesHueAlongTheStroke()
		{
			var image = Paint(BrushType.Rainbow, (x, y) => Grey, new Point(10, 20), new Point(90, 20), new Point(90, 80), new Point(10, 80), new Point(10, 20));

			var hues = image.CommitSurface.Pixels.Where(p => p != Grey).Select(p => Painting.Hue(p)).ToList();
			Assert.True(hues.Max() - hues.Min() > 90);
		}

		[Fact]
		public void FairyLightsMoveOnUpdate()
		{
			var image = Painting.NewImage(100, 100, (x, y) => unchecked((int)0xFF000000));
			var tool = AvailableTools.Brush;
			tool.BrushType = BrushType.FairyLights;
			Painting.Select(tool, image);

			tool.MouseLeftButtonDown(new Point(50, 50), new Point(50, 50));
			for (int i = 0; i < 20; i++)
			{
				tool.Update(33);
			}
			tool.MouseLeftButtonUp(new Point(50, 50), new Point(50, 50));
			int[] before = (int[])image.CommitSurface.Pixels.Clone();
			tool.Update(33);

			Assert.Contains(before, p => p != unchecked((int)0xFF000000));
			Assert.NotEqual(before, image.CommitSurface.Pixels);
		}
	}
}
