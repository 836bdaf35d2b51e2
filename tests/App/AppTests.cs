/*
 * Runs the phone app inside the test session and checks MainPage's menus against the picture's
 * pixels, the undo history and the pages reached. The session base is given the picture size and a
 * colour for each pixel; here that is one flat colour, which btnOpen loads. Taps name controls by
 * slash-separated paths through Program.Find, and Pump lets queued dispatcher work run after a
 * navigation or Back. Globals and the trial flag are static, so the full-screen test restores the
 * setting it changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Fantasia.Brushes;
using FantasiaPhone;
using Microsoft.Phone;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Input.Touch;
using Windows.Phone.Storage.SharedAccess;
using Xunit;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// MainPage's file menu, brush panel and bar on a 120 x 90 picture.
	/// </summary>
	public class AppTests : AppSession
	{
		/// <summary>
		/// Every pixel is (30, 120, 200), the colour the open checks expect back.
		/// </summary>
		public AppTests() : base(120, 90, (x, y) => (30, 120, 200))
		{
		}

		/// <summary>
		/// Opens the file bar's menu, then taps one of its entries by name.
		/// </summary>
		private static void FileMenu(string entry)
		{
			Tap("barFile/rootPanel");
			Tap(entry);
		}

		private static void ChooseBrush(int tile)
		{
			Tap("barBrush/rootPanel");
			// The tile index picks the brush, and the tap at (5, 5) lands inside that tile.
			Tap("listBrush/panelRoot/" + tile, 5, 5);
			// Back closes the brush panel so later taps reach the page.
			Back();
		}

		[Fact]
		public void OpenTakeAndStartPictures()
		{
			Assert.IsType<MainPage>(Page);

			FileMenu("btnOpen");
			Assert.Equal(120, Globals.MainImage.Width);
			// Row 10, column 10 of the 120-wide picture, at index 10 * 120 + 10 = 1210.
			Assert.Equal(Color.FromArgb(255, 30, 120, 200), Painting.Near(Globals.MainImage.CommitSurface.Pixels[10 * 120 + 10]));

			FileMenu("btnNew");
			// A new picture is all opaque white, which is 0xFFFFFFFF as a signed pixel.
			Assert.True(Globals.MainImage.CommitSurface.Pixels.All(p => p == unchecked((int)0xFFFFFFFF)));

			FileMenu("btnCamera");
			Assert.Equal(90, Globals.MainImage.Height);
			// The camera picture, also 90 high, is an undoable step.
			Assert.True(Globals.MainImage.CanUndo());
		}

		[Fact]
		public void AFileHandedOverThroughTheFileAssociationOpensOnTheMainPage()
		{
			FileMenu("btnNew");
			// The picture file is shared to get a token, as another app would hand it over.
			string token = SharedStorageAccessManager.ShareFile(_picture);

			// Navigates to the association URI with that token; the app must end on MainPage with
			// the shared picture loaded.
			PhoneLifetime.RootFrame.Navigate(new Uri("/FileTypeAssociation?fileToken=" + token, UriKind.Relative));
			Pump();

			Assert.IsType<MainPage>(Page);
			Assert.Equal(Color.FromArgb(255, 30, 120, 200), Painting.Near(Globals.MainImage.CommitSurface.Pixels[0]));
		}

		[Fact]
		public void PaintWithTheBrushAndColourChosenInThePanelThenUndoAndRedo()
		{
			FileMenu("btnNew");
			Tap("barBrush/rootPanel");
			// The brush panel is shown as the content of dialogHost.
			var panel = (BrushAndColorControl)((ContentControl)Program.Find("dialogHost")).Content;
			var tiles = (Panel)((FrameworkElement)panel.FindName("listBrush")).FindName("panelRoot");
			PhoneInput.Tap(tiles.Children[0], new Point(5, 5));
			// A tap on the vertical colour picker sets the current colour, which is read back on
			// the next line.
			PhoneInput.Tap(Program.Find("colorPickerVert/panelTouchTarget"), new Point(30, 300));
			Color chosen = Globals.CurrentColor.Color;
			Assert.NotEqual(BrushType.NotSet, Globals.CurrentBrushType);
			PhoneInput.Back();
			Pump();
			// Back closes the panel and empties dialogHost.
			Assert.Null(((ContentControl)Program.Find("dialogHost")).Content);

			int[] before = Globals.MainImage.CommitSurface.CloneData();
			Painting.Drag(Program.Find("frameRoot"), new Point(100, 400), new Point(380, 400));
			int[] after = Globals.MainImage.CommitSurface.CloneData();
			// The first pixel the stroke changed; its hue must be within 20 of the chosen
			// colour's.
			int changed = Enumerable.Range(0, after.Length).First(i => after[i] != before[i]);
			Assert.InRange(Math.Abs(Painting.Hue(after[changed]) - Painting.Hue(ColorHelperInt(chosen))), 0, 20);

			Tap("barUndo/rootPanel");
			// Undo brings back the exact pixels from before the stroke, and redo the exact pixels
			// from after it.
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
			Tap("barRedo/rootPanel");
			Assert.Equal(after, Globals.MainImage.CommitSurface.Pixels);
			// Nothing is left to redo: the dimmed item does nothing, so the tip still names the step redone.
			var tip = (TextBlock)Program.Find("tipControl/textTip");
			// The tip text after the real redo; a second redo with nothing left must not replace
			// it.
			string shown = tip.Text;
			Tap("barRedo/rootPanel");
			Assert.Equal(shown, tip.Text);
		}

		[Fact]
		public void OpeningAPictureKeepsTheStrokeBeforeAsAStepAndIsTheEraserOriginal()
		{
			FileMenu("btnOpen");
			ChooseBrush(3);
			// A stroke with brush 3 on the opened picture, made before the second open.
			Painting.Drag(Program.Find("frameRoot"), new Point(100, 400), new Point(380, 400));
			int[] stroked = Globals.MainImage.CommitSurface.CloneData();

			string other = Path.Combine(Path.GetTempPath(), "app-test-other-" + Guid.NewGuid().ToString("N") + ".jpg");
			// A second picture of the same size in another colour, under a unique temporary name.
			Pictures.WriteJpeg(other, 120, 90, (x, y) => (200, 60, 60));
			PhoneHostSettings.PictureFile = other;
			FileMenu("btnOpen");
			// Deleted right after opening; the pixels are already loaded.
			File.Delete(other);
			int[] opened = Globals.MainImage.CommitSurface.CloneData();
			Tap("barUndo/rootPanel");
			// Undoing the open returns the stroked picture, so the stroke survived as its own
			// step.
			Assert.Equal(stroked, Globals.MainImage.CommitSurface.Pixels);
			Tap("barRedo/rootPanel");
			Assert.Equal(opened, Globals.MainImage.CommitSurface.Pixels);

			// The eraser brings back the picture just opened at the same size, not the one before.
			ChooseBrush(4);
			// An eraser stroke across the middle changes nothing, because the pixels it restores
			// are those of the newly opened picture.
			Painting.Drag(Program.Find("frameRoot"), new Point(240, 300), new Point(240, 500));
			Assert.Equal(opened, Globals.MainImage.CommitSurface.Pixels);
		}

		[Fact]
		public void FullScreenHidesTheBarWithTheTipTheSettingAsksForUntilBack()
		{
			FileMenu("btnOpen");
			ChooseBrush(0);
			var tip = (UIElement)Program.Find("tipControl");
			// The same checks run with and without the exit notification.
			foreach (bool notification in new[] { true, false })
			{
				Globals.ShowExitFullscreenNotification = notification;
				PhoneInput.Tap(Program.Find("barFullscreen/rootPanel"), new Point(1, 1));
				// Right after the tap, the tip shows only if the setting asks for it.
				Assert.Equal(notification ? Visibility.Visible : Visibility.Collapsed, tip.Visibility);
				Pump();
				// After a pump the app bar is gone.
				Assert.Equal(Visibility.Collapsed, Program.Find("appBar").Visibility);

				int[] before = Globals.MainImage.CommitSurface.CloneData();
				Painting.Drag(Program.Find("frameRoot"), new Point(100, 300), new Point(380, 500));
				// Painting still works in full screen, and the state stays Fullscreen.
				Assert.NotEqual(before, Globals.MainImage.CommitSurface.Pixels);
				Assert.Equal(FullscreenState.Fullscreen, Globals.FullscreenState);

				// Back is handled, returning true, by leaving full screen, and the bar comes back.
				Assert.True(PhoneInput.Back());
				Assert.Equal(Visibility.Visible, Program.Find("appBar").Visibility);
			}
			// Restored to true for later tests, since Globals is static.
			Globals.ShowExitFullscreenNotification = true;
		}

		private static int ColorHelperInt(Color c)
		{
			// Packs A, R, G and B into one int the way surface pixels are stored, so Painting.Hue
			// can read both; e.g. opaque (30, 120, 200) gives 0xFF1E78C8.
			return (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
		}

		[Fact]
		public void EveryFileMenuEntryReachesItsPageOrTask()
		{
			// In trial, save, share and email all lead to TrialPage. Each page is left with Back
			// and a pump.
			foreach (var entry in new[] { ("btnHelp", typeof(HelpPage)), ("btnSettings", typeof(SettingsPage)), ("btnSearch", typeof(SearchPage)),
				("btnSave", typeof(TrialPage)), ("btnShare", typeof(TrialPage)), ("btnEmail", typeof(TrialPage)) })
			{
				FileMenu(entry.Item1);
				Assert.IsType(entry.Item2, Page);
				PhoneInput.Back();
				Pump();
				Assert.IsType<MainPage>(Page);
			}

			// Entries that start phone tasks are recorded in ShownTasks, which is cleared first so
			// that only these four count, in order.
			ShownTasks.Clear();
			foreach (var entry in new[] { "btnTutorials", "btnVote", "btnFeedback", "btnRate" })
			{
				FileMenu(entry);
				PhoneInput.Back();
				Pump();
			}
			Assert.Equal(new[] { typeof(WebBrowserTask), typeof(WebBrowserTask), typeof(EmailComposeTask), typeof(MarketplaceReviewTask) }, ShownTasks.Tasks.Select(t => t.GetType()));

			FileMenu("btnPartnerApp");
			// The partner app entry opens the file ops control in dialogHost, with a
			// PartnerAppControl added as its last child.
			var fileOps = (FileOpsControl)((ContentControl)Program.Find("dialogHost")).Content;
			Assert.IsType<PartnerAppControl>(((Panel)fileOps.FindName("rootPanel")).Children.Last());

			// Out of trial, save goes to the caption page instead of TrialPage. The Back first
			// closes the partner dialog.
			LicenseInformation.SetIsTrialForTests(false);
			PhoneInput.Back();
			Pump();
			FileMenu("btnSave");
			Assert.IsType<CaptionPage>(Page);
		}

		/// <summary>
		/// Issue 35: the top of the big colour wheel picks its rim, a gradient stop dragged past the bar's end stays at
		/// the end, the code frames' selection outlines lie inside their slots and the caption page zooms about the fingers.
		/// </summary>
		[Fact]
		public void WheelTopGradientEndFrameOutlinesAndCaptionPinchKeepToTheFingers()
		{
			Tap("barBrush/rootPanel");
			Tap("btnColor");
			// Two taps one pixel apart at the wheel's top, both near its rim; the summed channel
			// difference between their colours must stay within 6.
			Tap("contentPicker/panelTouchTarget", 146, 2);
			Color rim = Globals.CurrentColor.Color;
			Tap("contentPicker/panelTouchTarget", 145, 2);
			Color top = Globals.CurrentColor.Color;
			Assert.InRange(Math.Abs(top.A - rim.A) + Math.Abs(top.R - rim.R) + Math.Abs(top.G - rim.G) + Math.Abs(top.B - rim.B), 0, 6);
			Back();

			// Gradient Map's end stop dragged 60 past the bar's end: white still takes the end stop's colour.
			FileMenu("btnNew");
			Tap("barEffects/rootPanel");
			// Effect 45 in panel1, the gradient map, applied on a fresh white picture.
			Tap("panel1/45");
			// Mark 2, the end stop, is dragged 60 to the right, beyond the bar.
			Painting.Drag(Program.Find("panelParameters/0/panelMarks/2"), new Point(0, 10), new Point(60, 10));
			Tap("btnPresets");
			Tap("reverseSelect/root/1/0/0");
			// The top-left pixel of the white picture after preset (1, 0, 0); the expected colour
			// is the end stop's.
			Assert.Equal(Color.FromArgb(255, 255, 230, 120), Painting.At(Globals.MainImage, 0, 0));

			Back();
			Back();
			Tap("btnCollage");
			// Collage frames 1 and 2: each selection outline must lie strictly inside its slot's
			// clip bounds.
			foreach (int frame in new[] { 1, 2 })
			{
				Tap("panelFrames/" + frame);
				var slots = ((Panel)Program.Find("panelView")).Children;
				var outlines = ((Panel)Program.Find("panelViewSelection")).Children;
				for (int slot = 0; slot < outlines.Count; slot++)
				{
					Rect inside = slots[slot].Clip.Bounds, outline = ((System.Windows.Shapes.Path)outlines[slot]).Data.Bounds;
					Assert.True(outline.Left > inside.Left && outline.Top > inside.Top && outline.Right < inside.Right && outline.Bottom < inside.Bottom,
						"frame " + frame + " slot " + slot);
				}
				// Two Backs and Discard leave this frame without keeping it.
				Back();
				Back();
				Tap("btnDiscard");
			}
			Back();
			Back();

			// A 3x pinch about the middle of the caption page's picture (240, 213 in its 426 high area at the bottom).
			LicenseInformation.SetIsTrialForTests(false);
			// Out of trial, save opens the caption page with the picture.
			FileMenu("btnSave");
			var picture = (FrameworkElement)Program.Find("imagePainting");
			var transform = (CompositeTransform)picture.RenderTransform;
			double height = picture.Height, middle = transform.TranslateY + height / 2;
			// The fingers start 80 apart at x 200 and 280 and end 240 apart at 120 and 360, a
			// factor of 3 about x 240, over 10 steps.
			GestureInput.Pinch(new Point(200, 587), new Point(280, 587), new Point(120, 587), new Point(360, 587), 10);
			Pump();
			// The height grows about 3 times, and the vertical middle stays within 2 of where it
			// was.
			Assert.InRange(picture.Height / height, 2.9, 3.1);
			Assert.InRange(transform.TranslateY + picture.Height / 2, middle - 2, middle + 2);
		}
	}
}
