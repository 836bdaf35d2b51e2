/*
 * Drives the adorner controls with simulated presses on their named thumbs and checks the
 * resulting bounds, rotation, events and cursor. xUnit builds a fresh instance for each test, and
 * its constructor makes a new Application with a canvas as root visual and a cursor plane on that
 * canvas. Host then places an adorner at (50, 40), 200 by 100, on the canvas and gives it the
 * cursor and a frame. Drag presses one thumb, then moves and releases by an offset, and
 * AssertBounds compares position and size to six decimal places. Thumb names end in two digits for
 * the corner: 0 means left or top and 1 means right or bottom, as the bound checks show.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Adorners;
using Adorners.Frames;
using Xunit;

namespace Tests.Adorners
{
	public class AdornerTests
	{
		/// <summary>
		/// Root visual of each test. The adorners and the cursor plane are its children, and the
		/// rotated test maps points into it.
		/// </summary>
		private readonly Canvas _host = new Canvas();
		private readonly CursorPlane _cursor = new CursorPlane();

		public AdornerTests()
		{
			new Application().RootVisual = _host;
			_cursor.SetSystemCursorElement(_host);
			_host.Children.Add(_cursor);
		}

		private T Host<T>(T adorner, IAdornerFrame frame) where T : AdornerBase
		{
			// Fixed start bounds that every expected value below is worked from: left 50, top 40,
			// right 250, bottom 140, centre (150, 90).
			adorner.X = 50;
			adorner.Y = 40;
			adorner.Width = 200;
			adorner.Height = 100;
			_host.Children.Add(adorner);
			// The desktop test reads the cursor plane's transforms after a thumb press, so the
			// adorner must be given this cursor.
			adorner.SetCursor(_cursor);
			adorner.SetAdornerFrame(frame);
			return adorner;
		}

		private static void Drag(AdornerBase adorner, string thumb, double dx, double dy)
		{
			// Presses at the thumb's own origin, then makes one move and a release at the same
			// offset. With no rotation the offset shows up one for one in the bounds, e.g.
			// resize00 by (-10, -20) turns (50, 40, 200, 100) into (40, 20, 210, 120).
			var element = (UIElement)adorner.FindName(thumb);
			PhoneInput.Press(element, new Point(0, 0));
			PhoneInput.Move(new Point(dx, dy));
			PhoneInput.Release(new Point(dx, dy));
		}

		private static void AssertBounds(AdornerBase adorner, double x, double y, double width, double height)
		{
			// Compared to six decimal places, so tiny floating-point differences don't fail the
			// test.
			Assert.Equal(x, adorner.X, 6);
			Assert.Equal(y, adorner.Y, 6);
			Assert.Equal(width, adorner.Width, 6);
			Assert.Equal(height, adorner.Height, 6);
		}

		[Fact]
		public void PhoneAdornerThumbsSizeMoveAndRotate()
		{
			var adorner = Host(new AdornerPhone(), new CropFramePhone());
			// Counts of each event; every drag below should start, update and complete exactly
			// once.
			int updated = 0, started = 0, completed = 0;
			adorner.Updated += () => updated++;
			// OperationStarted and OperationCompleted are single delegates that are assigned,
			// while Updated is an event subscribed with +=.
			adorner.OperationStarted = () => started++;
			adorner.OperationCompleted = () => completed++;

			// Top-left thumb: the corner follows the finger, so X and Y fall by 10 and 20 and the
			// size grows by as much.
			Drag(adorner, "resize00", -10, -20);
			AssertBounds(adorner, 40, 20, 210, 120);
			// Bottom-right thumb: X and Y stay, width becomes 210 + 10 = 220 and height 120 + 20 =
			// 140.
			Drag(adorner, "resize11", 10, 20);
			AssertBounds(adorner, 40, 20, 220, 140);
			// An edge thumb uses one axis only: the 50 down is ignored, X goes from 40 to 60 and
			// width from 220 to 200.
			Drag(adorner, "resizeLeft", 20, 50);
			AssertBounds(adorner, 60, 20, 200, 140);
			// The top edge likewise ignores the 5 across: Y goes from 20 to 30 and height from 140
			// to 130.
			Drag(adorner, "resizeTop", 5, 10);
			AssertBounds(adorner, 60, 30, 200, 130);
			// The move thumb shifts both X and Y and leaves the size alone, giving (75, 55).
			Drag(adorner, "thumbMove", 15, 25);
			AssertBounds(adorner, 75, 55, 200, 130);
			// Five drags, so five of each event.
			Assert.Equal((5, 5, 5), (updated, started, completed));

			// Bottom-right corner (275, 185) about the centre (175, 120) turned a quarter to (110, 220).
			Drag(adorner, "rotate11", -165, 35);
			// A corner thumb turns the adorner by the angle swept about its centre, here from
			// (100, 65) to (-65, 100), a quarter turn clockwise in screen axes.
			Assert.Equal(90, ((RotateTransform)adorner.FindName("trRotate")).Angle, 6);
		}

		[Fact]
		public void PhoneAdornerKeepsLockedAspectAndObeysCanFlags()
		{
			var adorner = Host(new AdornerPhone(), new CropFramePhone());

			// With a 4:3 lock, resize11 dragged 40 across gives width 240, and the height follows
			// at 240 * 3 / 4 = 180 though the drag had no vertical part.
			adorner.LockAspectRatio(4, 3);
			Drag(adorner, "resize11", 40, 0);
			AssertBounds(adorner, 50, 40, 240, 180);
			// With the lock on, the bottom edge drives the width too: height 180 + 30 = 210 and
			// width 210 * 4 / 3 = 280. The top-left corner stays at (50, 40).
			Drag(adorner, "resizeBottom", 0, 30);
			AssertBounds(adorner, 50, 40, 280, 210);
			adorner.UnlockAspectRatio();
			// Once unlocked, the right edge changes only the width: 280 + 20 = 300.
			Drag(adorner, "resizeRight", 20, 0);
			AssertBounds(adorner, 50, 40, 300, 210);

			// The handlers are attached only now, so the earlier drags are not counted.
			int started = 0, updated = 0;
			adorner.OperationStarted = () => started++;
			adorner.Updated += () => updated++;
			// With all three flags off, no thumb may change the bounds or the angle, nor raise
			// OperationStarted or Updated.
			adorner.CanSize = false;
			adorner.CanMove = false;
			adorner.CanRotate = false;
			Drag(adorner, "resize11", 40, 40);
			Drag(adorner, "thumbMove", 40, 40);
			Drag(adorner, "rotate00", 40, 0);
			AssertBounds(adorner, 50, 40, 300, 210);
			Assert.Equal(0, ((RotateTransform)adorner.FindName("trRotate")).Angle);
			Assert.Equal((0, 0), (started, updated));
		}

		[Fact]
		public void RotatedAdornerResizesAboutItsOppositeCorner()
		{
			var adorner = Host(new AdornerPhone(), new CropFramePhone());
			var rotate = (RotateTransform)adorner.FindName("trRotate");
			// The angle is set directly on the transform rather than by a drag, so no events are
			// involved.
			rotate.Angle = 90;
			// Turned a quarter about (150, 90), the top-left corner stands at (200, -10) on the host.
			var grid = (UIElement)adorner.FindName("gridControl");
			// Evaluated on each call, so it also gives the corner's host position after the drag.
			Func<Point> topLeft = () => grid.TransformToVisual(_host).Transform(new Point(0, 0));
			Assert.Equal(new Point(200, -10), Round(topLeft()));

			// The bottom-right thumb pulled (10, 20) along the turned axes, i.e. (-20, 10) on the host.
			Drag(adorner, "resize11", 10, 20);
			// Width 200 + 10 and height 100 + 20: the drag is taken along the adorner's turned
			// axes.
			Assert.Equal((210, 120), (adorner.Width, adorner.Height));
			// The opposite corner, top-left, stays where it was on the host, so the resize does
			// not shift the turned box.
			Assert.Equal(new Point(200, -10), Round(topLeft()));
		}

		[Fact]
		public void DesktopCursorShowsDragTypeAtThumbAngleAndFollows()
		{
			// Desktop adorner and frame; while a thumb is held they drive the cursor plane's size
			// and rotate paths.
			var adorner = Host(new Adorner(), new CropFrame());
			var sizeCursor = (Path)_cursor.FindName("pathSize");
			var sizeTranslate = (TranslateTransform)_cursor.FindName("pathSizeTranslate");

			// resize10 is the top-right corner, at (250, 40) on the host.
			PhoneInput.Press((UIElement)adorner.FindName("resize10"), new Point(0, 0));
			Assert.Equal(Visibility.Visible, sizeCursor.Visibility);
			// The size cursor is turned 135 degrees for this corner's diagonal and stands on the
			// corner itself.
			Assert.Equal(135, ((RotateTransform)_cursor.FindName("pathSizeRotate")).Angle);
			Assert.Equal((250.0, 40.0), (sizeTranslate.X, sizeTranslate.Y));
			// The cursor follows the finger: (250, 40) plus (10, -5) is (260, 35).
			PhoneInput.Move(new Point(10, -5));
			Assert.Equal((260.0, 35.0), (sizeTranslate.X, sizeTranslate.Y));
			// Released so that the next press starts a new drag.
			PhoneInput.Release(new Point(10, -5));

			PhoneInput.Press((UIElement)adorner.FindName("rotate00"), new Point(0, 0));
			// A rotate thumb swaps the size cursor for the rotate cursor.
			Assert.Equal(Visibility.Collapsed, sizeCursor.Visibility);
			Assert.Equal(Visibility.Visible, ((Path)_cursor.FindName("pathRotate")).Visibility);
			PhoneInput.Release(new Point(0, 0));
		}

		[Fact]
		public void StickerAndTextAdornersRaiseTheirThumbEvents()
		{
			var raised = "";
			// raised collects every event in order, so one string comparison checks both which
			// events fired and their sequence.
			var sticker = Host(new StickerAdornerPhone(), new PointFrame());
			sticker.Delete += () => raised += "delete ";
			sticker.FlipHorizontal += () => raised += "flip ";
			// Taps at (2, 2) fall inside the small thumbs.
			PhoneInput.Tap((UIElement)sticker.FindName("thumbDelete"), new Point(2, 2));
			PhoneInput.Tap((UIElement)sticker.FindName("thumbFlip"), new Point(2, 2));

			var text = Host(new TextAdornerPhone(), new PointFrame());
			text.Edit += () => raised += "edit ";
			text.Orient += () => raised += "orient ";
			text.Delete += () => raised += "text-delete ";
			text.EditText += () => raised += "edit-text ";
			// Switched on before the orient thumb is tapped, whose event the final string expects.
			text.CanOrient = true;
			PhoneInput.Tap((UIElement)text.FindName("thumbEdit"), new Point(2, 2));
			PhoneInput.Tap((UIElement)text.FindName("thumbOrient"), new Point(2, 2));
			PhoneInput.Tap((UIElement)text.FindName("thumbDelete"), new Point(2, 2));
			// A tap and two drags on the move thumb; of these three actions exactly two raise
			// EditText, as the final string requires.
			PhoneInput.Tap((UIElement)text.FindName("thumbMove"), new Point(30, 30));
			Drag(text, "thumbMove", 11, -11);
			Drag(text, "thumbMove", 5, 12);

			// Edit, orient and delete each fire once in tap order; the last two entries come from
			// the move thumb.
			Assert.Equal("delete flip edit orient text-delete edit-text edit-text ", raised);
		}

		[Fact]
		public void FramesShowOriginalSizeAndAnimateWhileAttached()
		{
			// Zoom is set before the adorner exists. The frame's size labels show size over zoom:
			// 200 / 0.5 = 400 and 100 / 0.5 = 200.
			_cursor.Zoom = 0.5;
			var adorner = Host(new Adorner(), new CropFrame());
			// The frame is the first child of the adorner's gridControl.
			var frame = (CropFrame)((Grid)adorner.FindName("gridControl")).Children[0];
			Assert.Equal("400 x 200", ((TextBlock)frame.FindName("textSize1")).Text);
			// A size change updates the labels: 300 x 150 at half zoom reads 600 x 300.
			adorner.Width = 300;
			adorner.Height = 150;
			Assert.Equal("600 x 300", ((TextBlock)frame.FindName("textSize2")).Text);

			var dashes = new AnimatedRectangleFrame();
			var rectangle = (Rectangle)dashes.FindName("rectAdornerFrame");
			// Attaching the animated frame sets its dash offset to 4, and swapping in another
			// frame resets it to 0, so the offset only moves while the frame is attached.
			adorner.SetAdornerFrame(dashes);
			Assert.Equal(4, rectangle.StrokeDashOffset);
			adorner.SetAdornerFrame(new PointFrame());
			Assert.Equal(0, rectangle.StrokeDashOffset);
		}

		private static Point Round(Point point)
		{
			// Points from TransformToVisual carry floating-point error after a quarter turn, so
			// both coordinates are rounded to six places before comparing.
			return new Point(Math.Round(point.X, 6), Math.Round(point.Y, 6));
		}
	}
}
