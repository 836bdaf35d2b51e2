/*
 * Picks an effect by its index among panel1's buttons and applies it on the effect page, either by
 * painting or through a preset. It then checks the saved pixels, the last effect mask and the undo
 * history. The session picture changes along x, with red 30 + x, blue 200 - x and green 120, so
 * every column differs and a pixel's source column can be told. Paint converts picture points to
 * the frame's screen points before dragging, so strokes land on known pixels.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Filters.Effects.Phone;
using FantasiaPhone;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using Xunit;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// Effects chosen on the effect selection page and painted into the picture on the effect page.
	/// </summary>
	public class EffectPageTests : AppSession
	{
		/// <summary>
		/// Button indexes in panel1, not effect ids.
		/// </summary>
		private const int Sepia = 6;
		private const int Mirror = 24;
		private const int Negative = 32;
		private const int GradientMap = 45;

		public EffectPageTests() : base(120, 90, (x, y) => (30 + x, 120, 200 - x))
		{
			OpenPicture();
		}

		private static void ChooseEffect(int button)
		{
			Tap("barEffects/rootPanel");
			Tap(((Panel)Program.Find("panel1")).Children[button]);
			// Choosing any of these lands on EffectPage.
			Assert.IsType<EffectPage>(PhoneLifetime.RootFrame.Content);
		}

		/// <summary>
		/// Drags over the picture between two of its points.
		/// </summary>
		private static void Paint(int x1, int y1, int x2, int y2)
		{
			var frame = (ImageFrame)Program.Find("imageFrame");
			int fx1, fy1, fx2, fy2;
			// Maps picture pixel coordinates to the frame's screen coordinates.
			frame.PointToFrame(x1, y1, out fx1, out fy1);
			frame.PointToFrame(x2, y2, out fx2, out fy2);
			Painting.Drag(Program.Find("frameRoot"), new Point(fx1, fy1), new Point(fx2, fy2));
		}

		private static int Pixel(int x, int y)
		{
			return Globals.MainImage.CommitSurface.Pixels[y * Globals.MainImage.Width + x];
		}

		[Fact]
		public void PaintingAnEffectInChangesOnlyThePaintedPartAsOneUndoStep()
		{
			int[] before = Globals.MainImage.CommitSurface.CloneData();
			ChooseEffect(Sepia);
			// A stroke along row 45 from x 10 to 20.
			Paint(10, 45, 20, 45);
			Tap("btnSave");

			// Sepia gives the painted pixel a hue between 20 and 45; x 100 lies outside the stroke
			// and is untouched.
			Assert.InRange(Painting.Hue(Pixel(15, 45)), 20, 45);
			Assert.NotEqual(before[45 * 120 + 15], Pixel(15, 45));
			Assert.Equal(before[45 * 120 + 100], Pixel(100, 45));

			Back();
			Assert.IsType<MainPage>(PhoneLifetime.RootFrame.Content);
			Tap("barUndo/rootPanel");
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);

			// A spatial effect over the whole picture: the mirror puts the left half's mirror image on the right.
			ChooseEffect(Mirror);
			Tap("btnPresets");
			Tap("b6");
			Tap("btnSave");
			// Mirror preset b6: column 100 takes column 119 - 100 = 19, while the left half, such
			// as column 10, is kept.
			Assert.Equal(before[45 * 120 + 19], Pixel(100, 45));
			Assert.Equal(before[45 * 120 + 10], Pixel(10, 45));
		}

		private static void TapPreset(int row, int column)
		{
			var rows = ((Panel)Program.Find("reverseSelect/root")).Children;
			// Each preset is the first child of the cell at the given row and column.
			Tap(((Panel)((Panel)rows[row]).Children[column]).Children[0]);
		}

		[Fact]
		public void APresetAppliesTheEffectByItsMaskWhichSaveKeepsAsTheLastMask()
		{
			int[] before = Globals.MainImage.CommitSurface.CloneData();
			ChooseEffect(Negative);
			Tap("btnPresets");
			TapPreset(2, 0);
			Tap("btnSave");

			// Preset (2, 0) fades in from left to right: column 1 keeps its red within 12, and
			// column 118 is inverted to 255 - red, within 12.
			Assert.InRange(R(Pixel(1, 45)) - R(before[45 * 120 + 1]), -12, 12);
			Assert.InRange(R(Pixel(118, 45)) - (255 - R(before[45 * 120 + 118])), -12, 12);
			// Saving stores that mask, weaker at the left than at the right.
			Assert.True(Globals.Bitmaps.LastEffectOpacityMask[45 * 120 + 1] < Globals.Bitmaps.LastEffectOpacityMask[45 * 120 + 118]);
		}

		[Fact]
		public void AGradientEffectTakesTheStopsSetInTheGradientEditAndBackLeavesThePictureAsItWas()
		{
			int[] before = Globals.MainImage.CommitSurface.CloneData();
			string undoTitle = Globals.MainImage.GetUndoTitle();
			ChooseEffect(GradientMap);
			var editors = ((Panel)Program.Find("panelParameters")).Children;
			var edit = (GradientEdit)editors[0];
			Tap(((Panel)edit.FindName("panelMarks")).Children[0]);
			// A tap at (10, 30) on the small picker after the first mark is selected; the first
			// stop takes its colour.
			PhoneInput.Tap((UIElement)((SmallColorPicker)editors[1]).FindName("panelTouchTarget"), new Point(10, 30));
			Pump();
			Assert.Equal(((SmallColorPicker)editors[1]).Color, edit.Gradients[0].Color);
			Tap("btnPresets");
			TapPreset(1, 0);

			// The expected result is the same filter with the edited stops applied to the original
			// pixels, and the preset must match it exactly.
			var expected = new GradientMapFilter { Gradients = edit.Gradients }.Apply(new SilverlightBitmap(120, 90, before, true));
			Assert.Equal(expected.Pixels, Globals.MainImage.CommitSurface.Pixels);

			Back();
			// Two Backs leave without saving and return to the effect select page, with pixels and
			// undo title as before.
			Back();
			Assert.IsType<EffectSelectPage>(PhoneLifetime.RootFrame.Content);
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
			Assert.Equal(undoTitle, Globals.MainImage.GetUndoTitle());
		}

		private static int R(int pixel)
		{
			// Red channel of a packed pixel.
			return (pixel >> 16) & 0xFF;
		}
	}
}
