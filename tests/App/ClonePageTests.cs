using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FantasiaPhone;
using Microsoft.Phone;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Xunit;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// CopyPastePage: a part of one picture cloned onto the current one, kept or discarded.
	/// </summary>
	public class ClonePageTests : IDisposable
	{
		private readonly string _picture = Path.Combine(Path.GetTempPath(), "clone-test-" + Guid.NewGuid().ToString("N") + ".jpg");
		private readonly string _other = Path.Combine(Path.GetTempPath(), "clone-other-" + Guid.NewGuid().ToString("N") + ".jpg");

		public ClonePageTests()
		{
			// Left half red, right half blue; the other picture is green.
			Pictures.WriteJpeg(_picture, 120, 90, (x, y) => x < 60 ? (220, 20, 20) : (20, 20, 220));
			Pictures.WriteJpeg(_other, 100, 100, (x, y) => (20, 200, 20));
			PhoneHostSettings.PictureFile = _picture;
			new FantasiaPhone.App();
			PhoneLifetime.Launch();
			Pump();
			Tap("barFile/rootPanel");
			Tap("btnOpen");
		}

		public void Dispose()
		{
			PhoneLifetime.RootFrame.Navigate(Globals.HelpPageUri);
			Pump();
			LicenseInformation.SetIsTrialForTests(true);
			File.Delete(_picture);
			File.Delete(_other);
		}

		private static void Pump()
		{
			for (int i = 0; i < 10; i++)
			{
				Dispatcher.Pump(TimeSpan.FromMilliseconds(100));
			}
		}

		private static void Tap(string path)
		{
			PhoneInput.Tap(Program.Find(path), new Point(1, 1));
			Pump();
		}

		/// <summary>
		/// Holds a finger on the frame until its marker follows, then moves it there.
		/// </summary>
		private static void Hold(string frame, Point at)
		{
			PhoneInput.Press(Program.Find(frame + "/frameRoot"), at);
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
			var page = Assert.IsType<CopyPastePage>(PhoneLifetime.RootFrame.Content);
			Tap("ctlInitialScreen/LayoutRoot/0/" + source);
			while (finishTutorial && !Globals.CopyTipsShown)
			{
				Tap("btnTutorialNext");
			}
			return page;
		}

		private static int At(int x, int y)
		{
			return Globals.MainImage.CommitSurface.Pixels[y * Globals.MainImage.Width + x];
		}

		private static bool IsRed(int pixel)
		{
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
			Assert.True(sourceX < 60 && destX >= 60, sourceX + " " + destX);

			Tap("btnClone");
			Painting.Drag(Program.Find("frameTo/frameRoot"), new Point(370, 240), new Point(390, 240));
			Assert.True(IsRed(At(destX, destY)));

			PhoneInput.Back();
			Pump();
			Tap("btnSave");
			PhoneInput.Back();
			Pump();
			Assert.IsType<MainPage>(PhoneLifetime.RootFrame.Content);
			Assert.True(IsRed(At(destX, destY)));

			Tap("barUndo/rootPanel");
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
		}

		private static int GreenPixels()
		{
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
			Painting.Drag(Program.Find("frameTo/frameRoot"), new Point(200, 240), new Point(400, 240));
			int cloned = GreenPixels();
			Assert.True(cloned > 0);

			Tap("switchErase/panelControls");
			Assert.Equal(SwitchState.Option2, ((VerticalSwitch)page.FindName("switchErase")).State);
			Painting.Drag(Program.Find("frameTo/frameRoot"), new Point(330, 240), new Point(400, 240));
			Assert.InRange(GreenPixels(), 1, cloned - 1);

			PhoneInput.Back();
			Pump();
			Tap("btnDiscard");
			PhoneInput.Back();
			Pump();
			Assert.IsType<MainPage>(PhoneLifetime.RootFrame.Content);
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
		}

		[Fact]
		public void LeavingWithoutSaveOrDiscardGivesThePictureBackOnTheMainPage()
		{
			int[] before = Globals.MainImage.CommitSurface.CloneData();
			string undoTitle = Globals.MainImage.GetUndoTitle();
			Globals.CopyTipsShown = false;
			OpenClonePage(0, false);
			Hold("frameFrom", new Point(100, 160));
			Hold("frameTo", new Point(380, 240));
			Tap("btnClone");
			Painting.Drag(Program.Find("frameTo/frameRoot"), new Point(370, 240), new Point(390, 240));
			Assert.NotEqual(before, Globals.MainImage.CommitSurface.Pixels);

			// Back on the guide's first tip leaves the page, and Back again goes home.
			PhoneInput.Back();
			Pump();
			PhoneInput.Back();
			Pump();
			Assert.IsType<MainPage>(PhoneLifetime.RootFrame.Content);
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
			Tap("barEffects/rootPanel");
			Assert.Equal(undoTitle, Globals.MainImage.GetUndoTitle());
		}
	}
}
