using System;
using System.Windows;
using System.Windows.Threading;
using Fantasia;
using FantasiaPhone.Brushes;
using Fantasia.Tools;
using Xunit;

namespace Tests.Fantasia
{
	public class MoldToolTests
	{
		private readonly ImageData _image = Painting.NewImage(250, 250, (x, y) => unchecked((int)0xFF000000) | (x << 16) | (y << 8));
		private readonly int[] _original;
		private readonly MoldTool _mold = AvailableTools.Mold;
		private int _dirty;

		public MoldToolTests()
		{
			new Application();
			_original = _image.CommitSurface.CloneData();
			Painting.Select(_mold, _image);
			_mold.InitResources(_image.CommitSurface, (show, x, y, mode) => { }, () => _dirty++);
		}

		private int RedAt(int x, int y)
		{
			return (_image.CommitSurface.Pixels[y * 250 + x] >> 16) & 0xFF;
		}

		/// <summary>
		/// Holds the finger at the centre for a few frames, as the page's rendering loop does.
		/// </summary>
		private void Hold(DisplacementBrushMode mode)
		{
			_mold.SetBrushMode(mode);
			_mold.MouseLeftButtonDown(new Point(125, 125), new Point(125, 125));
			for (int i = 0; i < 5; i++)
			{
				Dispatcher.Pump(TimeSpan.FromMilliseconds(33));
			}
			_mold.MouseLeftButtonUp(new Point(125, 125), new Point(125, 125));
		}

		[Fact]
		public void BloatShrinkAndRepairDisplaceThePixelsUnderTheBrush()
		{
			try
			{
				Hold(DisplacementBrushMode.Bloat);
				Assert.True(RedAt(145, 125) < 145, "bloat takes pixels from nearer the centre");
				Assert.Equal(_original[5 * 250 + 5], _image.CommitSurface.Pixels[5 * 250 + 5]);
				Assert.True(_dirty > 0);

				for (int i = 0; i < 20; i++)
				{
					Hold(DisplacementBrushMode.Repair);
				}
				Assert.InRange(RedAt(145, 125), 144, 146);

				_mold.Reset();
				Hold(DisplacementBrushMode.Shrink);
				Assert.True(RedAt(145, 125) > 145, "shrink takes pixels from farther out");
			}
			finally
			{
				_mold.ReleaseResources();
			}
		}

		[Fact]
		public void MoveDragsThePixelsAlongAndMultiplyInvertResetActOnTheWholeWarp()
		{
			try
			{
				_mold.SetBrushMode(DisplacementBrushMode.Move);
				_mold.MacroGetCurrentAndClear(out _, out _);
				_mold.MouseLeftButtonDown(new Point(110, 125), new Point(110, 125));
				for (int x = 112; x <= 130; x += 2)
				{
					_mold.MouseMove(new Point(x, 125), new Point(x, 125));
				}
				_mold.MouseLeftButtonUp(new Point(130, 125), new Point(130, 125));
				// The recorded drag replays through its pointer events alone, so each displacement is made once.
				_mold.MacroGetCurrentAndClear(out var macro, out _);
				Assert.DoesNotContain(macro, op => op.Function == MoldOperationFunction.Displace);
				int moved = RedAt(125, 125);
				Assert.True(moved < 125, "the pixels follow the finger to the right");

				_mold.Multiply(2);
				Assert.True(RedAt(125, 125) < moved);
				_mold.Invert();
				Assert.True(RedAt(125, 125) > 125);
				_mold.Reset();
				Assert.Equal(_original, _image.CommitSurface.Pixels);
			}
			finally
			{
				_mold.ReleaseResources();
			}
		}
	}
}
