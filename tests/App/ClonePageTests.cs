/*
 * Opens the clone page from the effects bar, marks a source and a target by holding on the two
 * frames, and paints cloned pixels into the current picture. It then checks those pixels after a
 * save, a discard or leaving the page. The session picture is red on its left half and blue on its
 * right, so the colour at a target tells which half the source was in. The green second picture is
 * used only as the other source, and pixels are read straight from the commit surface in row
 * order.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FantasiaPhone;
using Microsoft.Phone;
using Xunit;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// CopyPastePage: a part of one picture cloned onto the current one, kept or discarded.
	/// </summary>
	public class ClonePageTests : AppSession
	{
		/// <summary>
		/// A unique name per test instance, so runs never share the file; it is deleted in Dispose.
		/// </summary>
		private readonly string _other = Path.Combine(Path.GetTempPath(), "clone-other-" + Guid.NewGuid().ToString("N") + ".jpg");

		// Left half red, right half blue; the other picture is green.
		public ClonePageTests()
			: base(120, 90, (x, y) => x < 60 ? (220, 20, 20) : (20, 20, 220))
		{
			// Written before OpenPicture, which loads the session's own red and blue picture.
			Pictures.WriteJpeg(_other, 100, 100, (x, y) => (20, 200, 20));
			OpenPicture();
		}

		public override void Dispose()
		{
			// The session is torn down first, then the temporary picture is removed.
			base.Dispose();
			File.Delete(_other);
		}

		/// <summary>
		/// Holds a finger on the frame until its marker follows, then moves it there.
		/// </summary>
		private static void Hold(string frame, Point at)
		{
			PhoneInput.Press(Program.Find(frame + "/frameRoot"), at);
			// 300 ms are pumped while pressed, so the hold registers before the one-pixel move
			// that places the marker.
			Dispatcher.Pump(TimeSpan.FromMilliseconds(300));
			PhoneInput.Move(new Point(at.X + 1, at.Y));
			PhoneInput.Release(new Point(at.X + 1, at.Y));
			Pump();
		}

		/// <summary>
		/// The clone page with the source chosen (0: the current picture, 1: open one) and its first-run guide done.
		/// </summary>
		private static CopyPastePage OpenClonePage(int source, bool finishTutorial = true)
		{
			Tap("barEffects/rootPanel");
			Tap("btnCopyClone");
			var page = Assert.IsType<CopyPastePage>(Page);
			// The source button on the initial screen: 0 for the current picture, 1 for the
			// picture file that is set.
			Tap("ctlInitialScreen/LayoutRoot/0/" + source);
			// Next is tapped until the guide marks itself shown; with finishTutorial false the
			// guide stays open.
			while (finishTutorial && !Globals.CopyTipsShown)
			{
				Tap("btnTutorialNext");
			}
			return page;
		}

		private static int At(int x, int y)
		{
			// Row-major index: y * width + x.
			return Globals.MainImage.CommitSurface.Pixels[y * Globals.MainImage.Width + x];
		}

		private static bool IsRed(int pixel)
		{
			// Red above 150 and blue under 80: true for the left half's (220, 20, 20) and false
			// for the right's (20, 20, 220), with room for JPEG drift.
			return (pixel >> 16 & 0xFF) > 150 && (pixel & 0xFF) < 80;
		}

		[Fact]
		public void CloneFromTheCurrentPictureSaveAndUndo()
		{
			int[] before = Globals.MainImage.CommitSurface.CloneData();
			var page = OpenClonePage(0);
			var frameFrom = (ImageFrame)page.FindName("frameFrom");
			var frameTo = (ImageFrame)page.FindName("frameTo");

			Hold("frameFrom", new Point(100, 160));
			Hold("frameTo", new Point(380, 240));
			frameFrom.GetTargetLocation(out int sourceX, out int sourceY);
			frameTo.GetTargetLocation(out int destX, out int destY);
			// The source is in the red half and the target in the blue half, so a red target
			// proves the clone.
			Assert.True(sourceX < 60 && destX >= 60, sourceX + " " + destX);

			Tap("btnClone");
			// A short drag over the target frame paints the clone.
			Painting.Drag(Program.Find("frameTo/frameRoot"), new Point(370, 240), new Point(390, 240));
			Assert.True(IsRed(At(destX, destY)));

			// Back, Save and Back keep the clone and return to MainPage, where the picture still
			// has it.
			Back();
			Tap("btnSave");
			Back();
			Assert.IsType<MainPage>(Page);
			Assert.True(IsRed(At(destX, destY)));

			// One undo removes the whole clone.
			Tap("barUndo/rootPanel");
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
		}

		private static int GreenPixels()
		{
			// Green above 150 counts only cloned pixels, since both halves of the session picture
			// have green 20.
			return Globals.MainImage.CommitSurface.Pixels.Count(p => (p >> 8 & 0xFF) > 150);
		}

		[Fact]
		public void CloneFromAnotherPictureEraseAndDiscard()
		{
			int[] before = Globals.MainImage.CommitSurface.CloneData();
			PhoneHostSettings.PictureFile = _other;
			var page = OpenClonePage(1);
			Hold("frameFrom", new Point(240, 160));
			Hold("frameTo", new Point(300, 240));

			Tap("btnClone");
			// A drag from 200 to 400 across the target paints green.
			Painting.Drag(Program.Find("frameTo/frameRoot"), new Point(200, 240), new Point(400, 240));
			int cloned = GreenPixels();
			Assert.True(cloned > 0);

			// Moves the erase switch to its second option.
			Tap("switchErase/panelControls");
			Assert.Equal(SwitchState.Option2, ((VerticalSwitch)page.FindName("switchErase")).State);
			Painting.Drag(Program.Find("frameTo/frameRoot"), new Point(330, 240), new Point(400, 240));
			// Erasing from 330 to 400 removes some of the green but not all of it; the part from
			// 200 to 330 stays.
			Assert.InRange(GreenPixels(), 1, cloned - 1);

			Back();
			Tap("btnDiscard");
			Back();
			Assert.IsType<MainPage>(Page);
			// Discard leaves the picture exactly as it was.
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
		}

		[Fact]
		public void LeavingWithoutSaveOrDiscardGivesThePictureBackOnTheMainPage()
		{
			int[] before = Globals.MainImage.CommitSurface.CloneData();
			string undoTitle = Globals.MainImage.GetUndoTitle();
			// The guide is reset, so OpenClonePage leaves it unfinished.
			Globals.CopyTipsShown = false;
			OpenClonePage(0, false);
			Hold("frameFrom", new Point(100, 160));
			Hold("frameTo", new Point(380, 240));
			Tap("btnClone");
			Painting.Drag(Program.Find("frameTo/frameRoot"), new Point(370, 240), new Point(390, 240));
			Assert.NotEqual(before, Globals.MainImage.CommitSurface.Pixels);

			// Back on the guide's first tip leaves the page, and Back again goes home.
			Back();
			Back();
			Assert.IsType<MainPage>(Page);
			// Leaving restores the pixels, and the undo title read after reopening the effects bar
			// is unchanged, so no step was added.
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
			Tap("barEffects/rootPanel");
			Assert.Equal(undoTitle, Globals.MainImage.GetUndoTitle());
		}
	}
}
