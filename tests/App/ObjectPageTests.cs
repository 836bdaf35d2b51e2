/*
 * Places stickers and text on the picture through the effects bar, moves them with the adorner's
 * thumbs, and checks what is rendered into the picture on save. WriteableBitmap.LastRendered and
 * LastRenderTransform give the element drawn last and its transform. AssertDrawnAt compares that
 * transform with Expected, which takes the adorner's geometry from screen into picture
 * coordinates. Deleted or abandoned objects must render nothing and leave the pixels and history
 * as they were.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Adorners;
using FantasiaPhone;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using Xunit;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// Text and stickers placed on a 120 x 90 picture, which the pages show 4 times as large, 100 down.
	/// </summary>
	public class ObjectPageTests : AppSession
	{
		public ObjectPageTests() : base(120, 90, (x, y) => (30, 120, 200))
		{
			OpenPicture();
		}

		private static void Drag(string path, double dx, double dy)
		{
			// Presses at the element's origin, then moves and releases at the offset.
			PhoneInput.Press(Program.Find(path), new Point(0, 0));
			PhoneInput.Move(new Point(dx, dy));
			PhoneInput.Release(new Point(dx, dy));
		}

		private static void OpenTool(string button)
		{
			Tap("barEffects/rootPanel");
			Tap(button);
		}

		/// <summary>
		/// Where the adorner's object puts its point (x, y) in the picture: flipped and turned about its centre, moved,
		/// then from the screen into the picture.
		/// </summary>
		private static Point Expected(AdornerBase adorner, bool flipped, double x, double y)
		{
			// Degrees to radians, for the turn about the adorner's centre.
			double radians = adorner.Angle * Math.PI / 180;
			// Offsets from the centre; a flip first mirrors x within the width.
			double dx = (flipped ? adorner.Width - x : x) - adorner.Width / 2;
			double dy = y - adorner.Height / 2;
			// Turned, moved to the centre's screen position, then 100 is taken off y and the
			// result divided by 4 into picture pixels; e.g. unturned at X 40, Y 100, the point (0,
			// 0) maps to (10, 0).
			return new Point((adorner.X + adorner.Width / 2 + dx * Math.Cos(radians) - dy * Math.Sin(radians)) / 4,
				(adorner.Y + adorner.Height / 2 + dx * Math.Sin(radians) + dy * Math.Cos(radians) - 100) / 4);
		}

		private static void AssertDrawnAt(AdornerBase adorner, bool flipped)
		{
			// The top-left and bottom-right corners must land where the adorner shows them, to six
			// places.
			foreach (Point corner in new[] { new Point(0, 0), new Point(adorner.Width, adorner.Height) })
			{
				Point expected = Expected(adorner, flipped, corner.X, corner.Y);
				Point drawn = WriteableBitmap.LastRenderTransform.Transform(corner);
				Assert.Equal(expected.X, drawn.X, 6);
				Assert.Equal(expected.Y, drawn.Y, 6);
			}
		}

		[Fact]
		public void AStickerMovedSizedTurnedAndFlippedIsDrawnThereAsOneUndoStep()
		{
			int[] before = Globals.MainImage.CommitSurface.CloneData();
			OpenTool("btnStickers");
			// Sticker 2 is placed and then deleted, so saving draws nothing.
			Tap("listStickers/2", 5, 5);
			Tap("adorner/thumbDelete");
			Tap("btnSave");
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);

			Tap("btnStickers");
			Tap("listStickers/2", 5, 5);
			var adorner = (StickerAdornerPhone)Program.Find("adorner");
			// Moved, resized, turned and flipped before saving.
			Drag("adorner/thumbMove", -60, 30);
			Drag("adorner/thumbSize", 40, 20);
			Drag("adorner/thumbRotate", 50, 0);
			Tap("adorner/thumbFlip");
			Assert.Equal(200, adorner.Width);
			Assert.NotEqual(0, adorner.Angle);
			Tap("btnSave");

			// The rendered element is the sticker image, at the adorner's 200 width.
			var sticker = (Image)WriteableBitmap.LastRendered;
			Assert.Equal(200, sticker.Width);
			AssertDrawnAt(adorner, true);
			Point centre = Expected(adorner, true, 100, 90);
			int[] after = Globals.MainImage.CommitSurface.CloneData();
			// The pixel under the object's point (100, 90) is opaque black, while (115, 5),
			// outside the object, is untouched.
			Assert.Equal(unchecked((int)0xFF000000), after[(int)centre.Y * 120 + (int)centre.X]);
			Assert.Equal(before[5 * 120 + 115], after[5 * 120 + 115]);

			// Back to MainPage, where one undo removes the sticker.
			PhoneInput.Back();
			Pump();
			Tap("barUndo/rootPanel");
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
		}

		[Fact]
		public void ATextTypedWithFontSymbolAndColourIsDrawnWhereItWasMovedAndTurned()
		{
			// The history count before, so the check after saving can confirm that the text adds
			// one entry.
			int entries = Globals.MainImage.HistoryGetCount();
			OpenTool("btnText");
			Tap("btnAddText");
			// Type returns true when the text is accepted.
			Assert.True(PhoneInput.Type("Hi"));
			Tap("adorner/thumbEdit");
			Tap("fontList/list/2", 5, 5);
			// The symbol tapped at (80, 10) is appended to the text, giving the text checked after
			// saving.
			Tap("symbolMap/totalRect", 80, 10);
			// The text colour comes from this picker and must differ from the global current
			// colour.
			Tap("colorPicker/panelTouchTarget", 300, 30);
			Color color = ((SmallColorPicker)Program.Find("colorPicker")).Color;
			var adorner = (TextAdornerPhone)Program.Find("adorner");
			Drag("adorner/thumbMove", 20, -40);
			Drag("adorner/thumbRotate", -30, 0);
			Tap("btnSave");

			var text = (TextBlock)WriteableBitmap.LastRendered;
			Assert.Equal("Hi☻", text.Text);
			Assert.Equal(".\\Fonts\\daniel.ttf#Daniel", text.FontFamily.Source);
			Assert.Equal(color, ((SolidColorBrush)text.Foreground).Color);
			Assert.NotEqual(Globals.CurrentColor.Color, color);
			Assert.Equal(80, text.FontSize);
			Assert.NotEqual(0, adorner.Angle);
			AssertDrawnAt(adorner, false);
			// Exactly one history entry for the saved text.
			Assert.Equal(entries + 1, Globals.MainImage.HistoryGetCount());

			int[] before = Globals.MainImage.CommitSurface.CloneData();
			Tap("btnText");
			Tap("btnAddText");
			PhoneInput.Type("gone");
			Tap("adorner/thumbDelete");
			Tap("btnSave");
			// A deleted text renders nothing: the last rendered element is still the earlier text.
			Assert.Same(text, WriteableBitmap.LastRendered);

			Tap("btnText");
			Tap("btnAddText");
			PhoneInput.Type("left");
			// Back without saving returns to effect select and leaves the last render, the history
			// and the pixels unchanged.
			PhoneInput.Back();
			Pump();
			Assert.IsType<EffectSelectPage>(PhoneLifetime.RootFrame.Content);
			Assert.Same(text, WriteableBitmap.LastRendered);
			Assert.Equal(entries + 1, Globals.MainImage.HistoryGetCount());
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
		}

		/// <summary>
		/// The size handle (top-right) drawn up 40 makes the object 40 taller with its bottom-left corner where it was, and
		/// the turn handle (top-left) turns it with the finger, for a sticker and a text; a symbol tapped after the strip is
		/// scrolled is the one shown under the finger, and the end of the scroll range shows the last symbol.
		/// </summary>
		[Fact]
		public void TheHandlesFollowTheFingerAndATappedSymbolIsTheOneShown()
		{
			Tap("barEffects/rootPanel");
			foreach (string tool in new[] { "btnStickers", "btnText" })
			{
				Tap(tool);
				Tap(tool == "btnText" ? "btnAddText" : "listStickers/2", 5, 5);
				var adorner = (AdornerBase)Program.Find("adorner");
				// The bottom-left corner and the size before the size drag.
				double x = adorner.X, bottom = adorner.Y + adorner.Height, width = adorner.Width, height = adorner.Height;
				// The size thumb, top-right, dragged up 40: the height grows by 40 while X and the
				// bottom stay.
				Drag("adorner/thumbSize", 0, -40);
				Assert.Equal((x, bottom, width, height + 40), (adorner.X, adorner.Y + adorner.Height, adorner.Width, adorner.Height));
				Drag("adorner/thumbRotate", 30, 0);
				// The top-left corner relative to the centre after the resize: (-width / 2,
				// -(height + 40) / 2).
				double top = -(height + 40) / 2, left = -width / 2;
				// The turn equals the angle swept when that corner moves 30 to the right: atan2
				// after minus atan2 before, in degrees.
				Assert.Equal((Math.Atan2(top, left + 30) - Math.Atan2(top, left)) * 180 / Math.PI, adorner.Angle, 6);
				Back();
			}

			Tap("btnText");
			Tap("btnAddText");
			Tap("adorner/thumbEdit");
			var input = (TextBox)Program.Find("textInput");
			var scrollBar = (ScrollBar)Program.Find("symbolMap/scrollBar");
			var cells = (StackPanel)Program.Find("symbolMap/textPanel");
			// 27 symbol cells of 74 each in a 480-wide strip: 27 * 74 - 480 = 1518.
			Assert.Equal(27 * 74 - 480, scrollBar.Maximum);
			foreach (double offset in new[] { 370, 740, scrollBar.Maximum })
			{
				scrollBar.Value = offset;
				// Cleared so that the tapped symbol is the whole text.
				input.Text = "";
				Tap("symbolMap/totalRect", 440, 10);
				double shift = ((TranslateTransform)cells.RenderTransform).X;
				// x 440 minus the panel's shift, truncated and divided by the 74 cell width, picks
				// the cell under the finger, whose text the tap must copy.
				Assert.Equal(((TextBlock)cells.Children[(int)(440 - shift) / 74]).Text, input.Text);
			}
			Assert.Equal("¥", input.Text);
		}
	}
}
