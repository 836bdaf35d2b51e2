/*
 * Drives the settings, help, overlay and pinned-tile flows through the user interface of a live
 * app session. Persistence is tested by running scripted app starts through a StartTests helper
 * whose folder keeps the saved state between runs. Each test taps named elements and pumps the
 * dispatcher so navigation completes. It then checks the current page, stroke sizes measured on
 * screenshots, or the files written to the folder. Dispose restores the media library folder
 * captured at construction, so a test that redirects saves does not leave that setting behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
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
	/// SettingsPage, HelpPage, SearchPage and OverlayPage, reached as a user reaches them.
	/// </summary>
	public class SettingsPageTests : AppSession
	{
		/// <summary>
		/// Used both to run scripted starts and as the folder whose files the assertions read.
		/// </summary>
		private readonly StartTests _start = new StartTests();
		private readonly string _library = PhoneHostSettings.MediaLibraryFolder;

		public SettingsPageTests() : base(120, 90, (x, y) => (30, 120, 200))
		{
		}

		public override void Dispose()
		{
			base.Dispose();
			// Restored because CaptionPageSavesWithThePhoneQualitySetOnThePage points the library
			// at the helper's folder.
			PhoneHostSettings.MediaLibraryFolder = _library;
			_start.Dispose();
		}

		/// <summary>
		/// The element of that name among the template parts and children of the element.
		/// </summary>
		private static FrameworkElement Part(UIElement element, string name)
		{
			// Depth-first: returns the element itself when its Name matches, otherwise the first
			// non-null match among its logical children in order, or null when nothing matches.
			return element is FrameworkElement named && named.Name == name ? named : element.LogicalChildren.Select(c => Part(c, name)).FirstOrDefault(p => p != null);
		}

		[Fact]
		public void HelpShowsItsBubbleAndOverlayOpensAndBackReturns()
		{
			Tap("barFile/rootPanel");
			Tap("btnHelp");
			var help = (ChatHelpControl)Program.Find("chatHelp");
			var title = (TextBlock)Part(help, "textTitle");
			// The bubble must show the control's current title and be fully opaque.
			Assert.Equal(help.Title, title.Text);
			Assert.Equal(1, Part(help, "bubbleRoot").Opacity);
			string first = help.Title;
			// Each tap on the bubble moves to another tip; after the third tap the help is gone
			// and MainPage is still the page.
			Tap("chatHelp");
			Assert.NotEqual(first, title.Text);
			Tap("chatHelp");
			Tap("chatHelp");
			Assert.IsType<MainPage>(Page);

			// Out to the overlay and back twice, a frame apart, before the effect icons have all loaded.
			PhoneInput.Tap(Program.Find("barEffects/rootPanel"), new Point(1, 1));
			for (int i = 0; i < 2; i++)
			{
				Dispatcher.Pump(TimeSpan.FromMilliseconds(33));
				PhoneInput.Tap(Program.Find("btnOverlay"), new Point(1, 1));
				Dispatcher.Pump(TimeSpan.FromMilliseconds(33));
				Assert.IsType<OverlayPage>(Page);
				PhoneInput.Back();
			}
			Dispatcher.Pump(TimeSpan.FromMilliseconds(33));
			// After the two round trips the effects page, not the overlay, must be on top, and one
			// more back returns to MainPage.
			Assert.IsType<EffectSelectPage>(Page);
			Back();
			Assert.IsType<MainPage>(Page);
		}

		[Fact]
		public void TheAbstractTilePinnedTwiceIsOneTileAndStartsTheMainPage()
		{
			Tap("barFile/rootPanel");
			Tap("btnSettings");
			Tap("btnPinAbstractTile");
			Tap("btnPinAbstractTile");
			// Single fails unless the two pins left exactly one tile whose address carries
			// FanIconId.
			ShellTile tile = ShellTile.ActiveTiles.Single(t => t.NavigationUri.OriginalString.Contains("FanIconId"));

			PhoneLifetime.Launch(tile.NavigationUri);
			Pump();
			// Launching from the tile's address must open MainPage with the query value Abstract.
			Assert.Equal("Abstract", ((MainPage)Page).NavigationContext.QueryString["FanIconId"]);
			// Deleted so later tests do not find this tile among the active tiles.
			tile.Delete();
		}

		private string File(string name)
		{
			// Searches every subfolder; Single fails when no file or more than one file matches
			// the name.
			return Directory.GetFiles(_start._folder, name, SearchOption.AllDirectories).Single();
		}

		[Fact]
		public void EverySettingComesBackAfterARestartAndTakesEffectAndTheResetsBringBackTheDefaults()
		{
			// Gives btnOpen in the second run a 2000 by 1500 picture to load.
			Pictures.WriteJpeg(Path.Combine(_start._folder, "picture.jpg"), 2000, 1500, (x, y) => (x % 256, y % 256, 128));
			// First run: draws a reference stroke with the default brush, changes the brush size,
			// flips every setting, then resets the brush settings and help tips before closing.
			_start.Start("tap barFile/rootPanel\ntap btnNew\ndrag frameRoot 100 400 380 400\nscreen default.png\n" +
				"tap barBrush/rootPanel\ntap panelRight/2\ntap sliderSize/LayoutRoot 400 10\nback\ntap barFile/rootPanel\ntap btnSettings\n" +
				"tap chkShowPreviewWhenPainting\ntap chkShowFullscreenNotification\ntap chkConfirmExit\ntap chkRunWhenLocked\n" +
				"tap sliderQualityPhone 240 5\ntap sliderQualityOnline 120 5\ntap radioMediumFidelity\ntap unlock1\ntap unlock2\ntap chkSaveNonSquare\n" +
				"tap btnResetSettings\ntap btnResetHelpTips\nback\nclose\n");
			// The second run returns its output text. It draws a stroke with the reset brush,
			// opens the picture and switches chkAutoResolution on.
			string second = _start.Start("tap barFile/rootPanel\ntap btnNew\ndrag frameRoot 100 400 380 400\nscreen reset.png\n" +
				"tap barBrush/rootPanel\ntap panelRight/2\nback\ntap barFile/rootPanel\ntap btnOpen\nwait 300\n" +
				"tap barFile/rootPanel\ntap btnSettings\ntap chkAutoResolution\nback\nback\n");

			// The reset brought back the one-time tip, while ConfirmExit stayed off, so no exit
			// question appears.
			Assert.Contains("one-time tip", second);
			Assert.DoesNotContain("Exit the app?", second);
			// A ratio between 0.8 and 1.25 means the reset brush draws like the default one; for
			// example, 1000 against 900 stroke pixels gives 1.11.
			double size = (double)_start.Stroke("reset.png", null, 100, 300, 380, 500) / _start.Stroke("default.png", null, 100, 300, 380, 500);
			Assert.InRange(size, 0.8, 1.25);
			using (var image = new BinaryReader(System.IO.File.OpenRead(File("MainImage.dat"))))
			{
				// BinaryReader reads little-endian Int32 values; the stored image must start with
				// width 1366 and height 1024.
				Assert.Equal((1366, 1024), (image.ReadInt32(), image.ReadInt32()));
			}
			string settings = System.IO.File.ReadAllText(File("__ApplicationSettings"));
			foreach (string setting in new[] { "ShowPreviewWhenPainting false", "ShowExitFullscreenNotification false", "ConfirmExit false", "RunWhenLocked true",
				"SaveToPhoneJpegQuality 50", "ShareOnlineJpegQuality 25", "IsResolutionAutoManaged true", "SamplingQuality 1024", "HiddenStuffUnlocked true",
				"ApplySquareImageWorkaround true" })
			{
				// The setting is split into key and value, and the value must come straight after
				// the key's element, with any attributes allowed on the Value tag, as in
				// "<Key>ConfirmExit</Key><Value ...>false<".
				Assert.Matches("<Key>" + setting.Split(' ')[0] + "</Key><Value[^>]*>" + setting.Split(' ')[1] + "<", settings);
			}
		}

		[Fact]
		public void ResetBrushSettingsGivesTheFirstStartBrushAfterASwitchAndASliderMovedAfterItComesBackWhole()
		{
			_start.Start("tap barFile/rootPanel\ntap btnNew\ndrag frameRoot 100 400 380 400\nscreen default.png\n" +
				"tap barBrush/rootPanel\ntap sliderSize/LayoutRoot 400 10\ntap ctlBrushFaces/panel/2\nback\ntap barFile/rootPanel\ntap btnSettings\ntap btnResetSettings\nback\n" +
				"tap barBrush/rootPanel\ntap listBrush/panelRoot/0\ntap listBrush/panelRoot/3\nback\ntap barFile/rootPanel\ntap btnNew\ndrag frameRoot 100 400 380 400\nscreen reset.png\n" +
				"tap barBrush/rootPanel\ntap sliderSize/LayoutRoot 400 10\nback\nclose\n");
			_start.Start("tap barFile/rootPanel\ntap btnNew\ndrag frameRoot 100 400 380 400\nscreen restarted.png\n");

			int stroke = _start.Stroke("default.png", null, 100, 200, 380, 600);
			Assert.InRange((double)_start.Stroke("reset.png", null, 100, 200, 380, 600) / stroke, 0.8, 1.25);
			Assert.True(_start.Stroke("restarted.png", null, 100, 200, 380, 600) > 2 * stroke);
		}

		[Fact]
		public void ResetBrushSettingsGivesTheFirstStartSizeToABrushWhoseInstancesShareIt()
		{
			string makeup = "tap barBrush/rootPanel\ntap listBrush/panelRoot/16\n", open = "tap barFile/rootPanel\ntap btnOpen\nwait 300\nscreen opened.png\n";
			using (var first = new StartTests())
			{
				first.Start(makeup + "back\n" + open + "drag frameRoot 100 400 380 400\nscreen default.png\n");
				_start.Start(makeup + "tap sliderSize/LayoutRoot 20 10\nback\ntap barFile/rootPanel\ntap btnSettings\ntap btnResetSettings\nback\n" +
					"tap barBrush/rootPanel\ntap listBrush/panelRoot/0\ntap listBrush/panelRoot/16\nback\n" + open + "drag frameRoot 100 400 380 400\nscreen reset.png\n");

				double size = (double)_start.Stroke("reset.png", "opened.png", 100, 200, 380, 600) / first.Stroke("default.png", "opened.png", 100, 200, 380, 600);
				Assert.InRange(size, 0.8, 1.25);
			}
		}

		private static byte[] QuantizationTables(byte[] jpeg)
		{
			// Finds the first JPEG define-quantization-table marker, 0xFF followed by 0xDB; First
			// throws when the data has none.
			int at = Enumerable.Range(0, jpeg.Length - 1).First(i => jpeg[i] == 0xFF && jpeg[i + 1] == 0xDB);
			// The segment length is big-endian and excludes the two marker bytes, hence the 2; for
			// example, length bytes 0x00 0x84 take 132 + 2 = 134 bytes.
			return jpeg.Skip(at).Take(2 + (jpeg[at + 2] << 8 | jpeg[at + 3])).ToArray();
		}

		[Fact]
		public void CaptionPageSavesWithThePhoneQualitySetOnThePage()
		{
			PhoneHostSettings.MediaLibraryFolder = _start._folder;
			Tap("barFile/rootPanel");
			Tap("btnSettings");
			// The tap at x = 240 sets the phone quality, which the expected file below matches at
			// quality 50.
			PhoneInput.Tap(Program.Find("sliderQualityPhone"), new Point(240, 5));
			Back();
			LicenseInformation.SetIsTrialForTests(false);
			Tap("barFile/rootPanel");
			Tap("btnSave");
			Tap("btnSave");
			Globals.SaveToPhoneJpegQuality = 95;

			var expected = new MemoryStream();
			new WriteableBitmap(8, 8).SaveJpeg(expected, 8, 8, 0, 50);
			// Quantization tables depend on the quality setting and not on the pixels, so an 8 by
			// 8 blank image saved at quality 50 gives the expected tables; picture.jpg is excluded
			// so that Single finds only the saved file.
			Assert.Equal(QuantizationTables(expected.ToArray()), QuantizationTables(System.IO.File.ReadAllBytes(Directory.GetFiles(_start._folder, "*.jpg").Single(f => !f.EndsWith("picture.jpg")))));
		}
	}
}
