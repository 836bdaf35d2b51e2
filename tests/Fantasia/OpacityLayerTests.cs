using System.Linq;
using System.Windows;
using Fantasia;
using Fantasia.Tools;
using Xunit;

namespace Tests.Fantasia
{
	public class OpacityLayerTests
	{
		private const int Original = unchecked((int)0xFF202020);
		private const int Updated = unchecked((int)0xFFE0E0E0);
		private static readonly Point[] Stroke = { new Point(20, 50), new Point(50, 50), new Point(80, 50) };

		private static ImageData NewLayeredImage()
		{
			var image = Painting.NewImage(100, 100, (x, y) => Original);
			image.SetOpacityMaskPaintingMode(Enumerable.Repeat(Updated, 100 * 100).ToArray(), 0, null, null, true);
			AvailableTools.OpacityLayerBrush.Size = 20;
			AvailableTools.OpacityLayerBrush.Hardness = 255;
			AvailableTools.OpacityLayerBrush.IsAddingToSelection = true;
			Painting.Select(AvailableTools.OpacityLayerBrush, image);
			return image;
		}

		[Fact]
		public void PaintingRevealsTheLayerAndErasingHidesItAgain()
		{
			var image = NewLayeredImage();

			Painting.Stroke(AvailableTools.OpacityLayerBrush, Stroke);
			Assert.Equal(Updated, image.CommitSurface.Pixels[50 * 100 + 50]);
			Assert.Equal(Original, image.CommitSurface.Pixels[10 * 100 + 50]);

			AvailableTools.OpacityLayerBrush.IsAddingToSelection = false;
			Painting.Stroke(AvailableTools.OpacityLayerBrush, Stroke);
			Assert.Equal(Original, image.CommitSurface.Pixels[50 * 100 + 50]);
		}

		[Fact]
		public void FillsSetTheMaskAndShowTheLayerThroughIt()
		{
			var image = NewLayeredImage();
			var mask = new byte[100 * 100];

			image.FillOpacityLayer(255);
			Assert.All(image.CommitSurface.Pixels, p => Assert.Equal(Updated, p));

			image.FillOpacityLayerHorizontalGradient();
			image.ExtractOpacityLayer(mask);
			Assert.True(mask[50 * 100 + 5] < mask[50 * 100 + 95]);
			Assert.Equal(mask[10 * 100 + 30], mask[90 * 100 + 30]);
			Assert.True(Painting.At(image, 5, 50).R < Painting.At(image, 95, 50).R);

			image.FillOpacityLayerVerticalGradient();
			image.ExtractOpacityLayer(mask);
			Assert.True(mask[5 * 100 + 50] < mask[95 * 100 + 50]);

			image.FillOpacityLayerVignetteGradient();
			image.ExtractOpacityLayer(mask);
			Assert.NotEqual(mask[50 * 100 + 50], mask[0]);

			image.FillOpacityLayerBorderFade();
			image.ExtractOpacityLayer(mask);
			Assert.Equal(255, mask[50 * 100 + 50]);
			Assert.True(mask[0] < 255);

			bool all0, all255;
			image.FillOpacityLayer(0);
			image.InvertOpacityLayer(out all0, out all255);
			Assert.True(all255 && !all0);
			Assert.Equal(Updated, image.CommitSurface.Pixels[0]);
		}

		[Fact]
		public void TheSelectionBoundsFollowTheMask()
		{
			var selection = new Selection();
			selection.SwitchToOpacityMaskSelection(100, 100);
			selection.AddRectToOpacityMaskBounds(new Rect(10, 10, 20, 20));
			selection.SwitchToOpacityMaskSelection(50, 50);
			Assert.Null(selection.GetBoundingRect());

			selection.InvertOpacityMask();
			Assert.Equal(new Rect(0, 0, 50, 50), selection.GetBoundingRect());
		}
	}
}
