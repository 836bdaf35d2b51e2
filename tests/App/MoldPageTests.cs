/*
 * Opens MoldPage from the effects bar on a picture where red equals x and green equals y, and
 * checks its warping brushes by the red channel, since a pixel's red tells which column it came
 * from. Hold selects a brush and keeps a finger still for 30 frames of 33 ms. OnScreen maps
 * picture points into the frame, and Distance sums the red changes from the start. The start
 * pixels are copied before navigating, so every test compares against the same picture.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FantasiaPhone;
using Microsoft.Phone;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// MoldPage as the start command reaches it: MainPage, effects, Mold, on a 200 x 200 picture whose red grows with x
	/// and green with y.
	/// </summary>
	public class MoldPageTests : AppSession
	{
		/// <summary>
		/// Pixels before any warping, kept for exact comparisons after reset, discard and undo.
		/// </summary>
		private readonly int[] _start;

		public MoldPageTests() : base(200, 200, (x, y) => (x, y, 128))
		{
			OpenPicture();
			_start = Globals.MainImage.CommitSurface.CloneData();
			Tap("barEffects/rootPanel");
			Tap("btnMold");
			Assert.IsType<MoldPage>(PhoneLifetime.RootFrame.Content);
		}

		private static Point OnScreen(int x, int y)
		{
			int screenX, screenY;
			((ImageFrame)Program.Find("frame")).PointToFrame(x, y, out screenX, out screenY);
			return new Point(screenX, screenY);
		}

		/// <summary>
		/// A finger held still on the picture point for a few frames.
		/// </summary>
		private static void Hold(string mode, int x, int y)
		{
			Tap(mode);
			PhoneInput.Press(Program.Find("frameRoot"), OnScreen(x, y));
			// About a second of 33 ms frames with the finger held still.
			for (int i = 0; i < 30; i++)
			{
				Dispatcher.Pump(TimeSpan.FromMilliseconds(33));
			}
			PhoneInput.Release(OnScreen(x, y));
		}

		private static int RedAt(int x, int y)
		{
			// Red of the current pixel; 200 is the picture width.
			return (Globals.MainImage.CommitSurface.Pixels[y * 200 + x] >> 16) & 0xFF;
		}

		private int StartRedAt(int x, int y)
		{
			return (_start[y * 200 + x] >> 16) & 0xFF;
		}

		private int Distance()
		{
			int[] pixels = Globals.MainImage.CommitSurface.Pixels;
			// Total red difference from the start, a measure of how far the picture is warped.
			return Enumerable.Range(0, pixels.Length).Sum(i => Math.Abs(((pixels[i] >> 16) & 0xFF) - ((_start[i] >> 16) & 0xFF)));
		}

		[Fact]
		public void BloatSavedIsOneUndoStepOnTheMainPage()
		{
			Hold("btnBloat", 100, 100);
			// Bloat about (100, 100): the pixel at x 120 now shows red below 115, i.e. content
			// from nearer the centre.
			Assert.True(RedAt(120, 100) < StartRedAt(120, 100) - 5, "bloat takes pixels from nearer the point");

			PhoneInput.Back();
			Tap("btnSave");
			PhoneInput.Back();
			// Back, Save and Back, then a pump to settle on MainPage.
			Pump();
			Assert.IsType<MainPage>(PhoneLifetime.RootFrame.Content);
			Assert.True(RedAt(120, 100) < StartRedAt(120, 100) - 5);
			// The saved warp is one step titled Mold, and one undo returns the start.
			Assert.Equal("Mold", Globals.MainImage.GetUndoTitle());

			Tap("barUndo/rootPanel");
			Assert.Equal(_start, Globals.MainImage.CommitSurface.Pixels);
		}

		[Fact]
		public void ShrinkMoveAndRepairWarpAsNamedResetRestoresAndBackLeavesThePictureAsItWas()
		{
			Hold("btnShrink", 100, 100);
			// Shrink: red above 123 at x 120, i.e. content from farther out. Reset returns the
			// start exactly.
			Assert.True(RedAt(120, 100) > StartRedAt(120, 100) + 3, "shrink takes pixels from farther out");
			Tap("btnReset");
			Assert.Equal(_start, Globals.MainImage.CommitSurface.Pixels);

			Tap("btnMove");
			// Move drags from x 80 to x 120 on row 100.
			Painting.Drag(Program.Find("frameRoot"), OnScreen(80, 100), OnScreen(120, 100));
			// Red at x 100 below 95: content from the left has moved right.
			Assert.True(RedAt(100, 100) < StartRedAt(100, 100) - 5, "the pixels follow the finger to the right");

			int moved = Distance();
			Hold("btnRepair", 100, 100);
			Hold("btnRepair", 100, 100);
			// Two repair holds bring the summed difference under half of what it was.
			Assert.True(Distance() < moved / 2, "repair brings the picture back");
			Tap("btnReset");
			Assert.Equal(_start, Globals.MainImage.CommitSurface.Pixels);

			Hold("btnBloat", 100, 100);
			PhoneInput.Back();
			Tap("btnDiscard");
			PhoneInput.Back();
			Pump();
			Assert.IsType<MainPage>(PhoneLifetime.RootFrame.Content);
			Assert.Equal(_start, Globals.MainImage.CommitSurface.Pixels);
			// Discard keeps the start, and the last undo step is still the open.
			Assert.Equal("Open", Globals.MainImage.GetUndoTitle());
		}

		[Fact]
		public void PinchingInMakesTheBrushesSmallerOnThePicture()
		{
			Hold("btnBloat", 100, 100);
			// Before the pinch, a bloat at the centre reaches x 175, 75 pixels out.
			Assert.NotEqual(_start[100 * 200 + 175], Globals.MainImage.CommitSurface.Pixels[100 * 200 + 175]);
			Tap("btnReset");

			Point center = OnScreen(100, 100);
			// The fingers spread from 100 to 200 apart about the centre point, over 5 steps.
			GestureInput.Pinch(new Point(center.X - 50, center.Y), new Point(center.X + 50, center.Y), new Point(center.X - 100, center.Y), new Point(center.X + 100, center.Y), 5);
			Pump();
			Hold("btnBloat", 100, 100);
			// Now the bloat still changes x 120 but no longer reaches x 175.
			Assert.NotEqual(_start[100 * 200 + 120], Globals.MainImage.CommitSurface.Pixels[100 * 200 + 120]);
			Assert.Equal(_start[100 * 200 + 175], Globals.MainImage.CommitSurface.Pixels[100 * 200 + 175]);
		}
	}
}
