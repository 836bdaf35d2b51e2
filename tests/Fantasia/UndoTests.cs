using System.Windows;
using System.Windows.Media;
using Fantasia;
using Fantasia.Brushes;
using Fantasia.Tools;
using FantasiaPhone;
using Xunit;

namespace Tests.Fantasia
{
	public class UndoTests
	{
		private static readonly Point[] Across = { new Point(10, 40), new Point(50, 45), new Point(90, 40) };
		private static readonly Point[] Down = { new Point(50, 10), new Point(55, 50), new Point(50, 90) };

		public UndoTests()
		{
			Globals.CurrentColor.SetColor(Color.FromArgb(255, 0, 0, 255));
			AvailableTools.Brush.BrushType = BrushType.Paint;
		}

		private static ImageData NewImage(int size)
		{
			var image = Painting.NewImage(size, size, (x, y) => unchecked((int)0xFF000000) | (x * 2 << 16) | (y * 2 << 8));
			Painting.Select(AvailableTools.Brush, image);
			return image;
		}

		[Fact]
		public void UndoAndRedoGiveBackTheExactPixelsOfEachStroke()
		{
			var image = NewImage(100);
			int[] original = image.CommitSurface.CloneData();

			Painting.Stroke(AvailableTools.Brush, Across);
			Assert.Equal("Draw", image.GetUndoTitle());
			image.CommitIfNeeded();
			int[] afterFirst = image.CommitSurface.CloneData();
			Painting.Stroke(AvailableTools.Brush, Down);
			int[] afterSecond = image.CommitSurface.CloneData();
			Assert.Equal("Draw", image.GetUndoTitle());

			image.Undo();
			Assert.Equal(afterFirst, image.CommitSurface.Pixels);
			Assert.Equal("Draw", image.GetRedoTitle());
			image.Undo();
			Assert.Equal(original, image.CommitSurface.Pixels);
			Assert.False(image.CanUndo());
			Assert.Equal(string.Empty, image.GetUndoTitle());

			image.Redo();
			Assert.Equal(afterFirst, image.CommitSurface.Pixels);
			image.Redo();
			Assert.Equal(afterSecond, image.CommitSurface.Pixels);
			Assert.False(image.CanRedo());
		}

		[Fact]
		public void AFreshStrokeDropsTheRedoEntries()
		{
			var image = NewImage(100);
			Painting.Stroke(AvailableTools.Brush, Across);
			image.Undo();
			Assert.True(image.CanRedo());

			Painting.Stroke(AvailableTools.Brush, Down);
			image.CommitIfNeeded();

			Assert.False(image.CanRedo());
			Assert.Equal(1, image.HistoryGetCount());
		}

		[Fact]
		public void TheMemoryLimitDropsTheOldestEntriesAndKeepsTheNewest()
		{
			// An entry of a 600 x 600 picture that holds its pixels and its original takes 2.9 MB.
			var image = NewImage(600);
			image.SetUndoSizeMb(2);
			for (int i = 0; i < 3; i++)
			{
				Painting.Stroke(AvailableTools.Brush, i % 2 == 0 ? Across : Down);
				image.CommitIfNeeded();
				Assert.Equal(1, image.HistoryGetCount());
			}
			int[] afterThird = image.CommitSurface.CloneData();

			Assert.True(image.CanUndo());
			image.Undo();
			Assert.NotEqual(afterThird, image.CommitSurface.Pixels);
			image.Redo();
			Assert.Equal(afterThird, image.CommitSurface.Pixels);
		}

		[Fact]
		public void LoweringTheLimitAfterAnUndoKeepsTheEntryShown()
		{
			// The 600 x 600 original takes 2.9 MB, the 100 x 100 picture and its strokes far less.
			var image = NewImage(600);
			var picture = NewImage(100);
			image.SetNewImage(picture.CommitSurface.Bitmap, "Open");
			Painting.Select(AvailableTools.Brush, image);
			Painting.Stroke(AvailableTools.Brush, Across);
			image.CommitIfNeeded();
			int[] afterFirst = image.CommitSurface.CloneData();
			Painting.Stroke(AvailableTools.Brush, Down);
			int[] afterSecond = image.CommitSurface.CloneData();
			image.Undo();

			image.SetUndoSizeMb(1);
			Assert.Equal(3, image.HistoryGetCount());
			Assert.True(image.CanRedo());
			image.Redo();
			Assert.Equal(afterSecond, image.CommitSurface.Pixels);
			image.Undo();
			Assert.Equal(afterFirst, image.CommitSurface.Pixels);
			image.Undo();
			Assert.Equal("Open", image.GetUndoTitle());
		}
	}
}
