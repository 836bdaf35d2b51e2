/*
 * Hosts each custom control alone in a 480 by 800 grid that is the root visual of a new
 * Application, feeds it simulated touches, and checks its events, properties and template parts.
 * Find looks parts up with FindName and fails the test with the part's name when the part is
 * missing or has another type. Pump runs the dispatcher for half a second so animations and
 * deferred updates finish before positions are read. Colour pickers are checked against the pixels
 * of the bitmaps they pick from.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Adorners;
using Fantasia.Brushes;
using Fantasia.Imaging;
using FantasiaPhone;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Tests.Controls
{
	public class ControlTests
	{
		private readonly Grid _host = new Grid { Width = 480, Height = 800 };
		public ControlTests()
		{
			// Each test instance makes its own Application, so every hosted control has a root
			// visual for layout and hit testing.
			new Application().RootVisual = _host;
		}

		private T Host<T>(T element) where T : UIElement
		{
			_host.Children.Add(element);
			return element;
		}

		private static T Find<T>(FrameworkElement root, string name) where T : class
		{
			var found = root.FindName(name) as T;
			// Fails with a message instead of returning null, so a missing part is reported by its
			// name.
			Assert.True(found != null, name + " not found as " + typeof(T).Name);
			return found;
		}

		private static void Pump()
		{
			Dispatcher.Pump(TimeSpan.FromMilliseconds(500));
		}

		[Fact]
		public void BrushOptionsSlidersInRangeAndPreviewWhileDragging()
		{
			var options = Host(new BrushOptions());
			var values = new List<double>();
			options.SizeValueChanged += (s, v) => values.Add(v);
			options.OpacityChanged += (s, v) => values.Add(v);
			options.HardnessChanged += (s, v) => values.Add(v);
			var preview = Find<FrameworkElement>(options, "panelBrushPreview");
			Assert.Equal(Visibility.Collapsed, preview.Visibility);

			foreach (var name in new[] { "sliderSize", "sliderOpacity", "sliderHardness" })
			{
				var slider = Find<SliderPhone>(options, name);
				var root = Find<UIElement>(slider, "LayoutRoot");
				values.Clear();
				// Pressing at x = 240 must give the middle of the range. Dragging past either end
				// must clamp to Maximum and then Minimum, and each of the three steps raises
				// exactly one change.
				PhoneInput.Press(root, new Point(240, 10));
				// The preview is shown only while a finger is down on a slider.
				Assert.Equal(Visibility.Visible, preview.Visibility);
				PhoneInput.Move(new Point(600, 10));
				PhoneInput.Move(new Point(-50, 10));
				PhoneInput.Release(new Point(-50, 10));
				Assert.Equal(Visibility.Collapsed, preview.Visibility);
				Assert.Equal(3, values.Count);
				Assert.Equal(slider.Minimum + (slider.Maximum - slider.Minimum) / 2, values[0], 6);
				Assert.Equal(slider.Maximum, values[1]);
				Assert.Equal(slider.Minimum, values[2]);
			}
			Assert.Equal(1, Find<SliderPhone>(options, "sliderSize").Minimum);
			Assert.Equal(200, Find<SliderPhone>(options, "sliderSize").Maximum);
			Assert.Equal(255, Find<SliderPhone>(options, "sliderOpacity").Maximum);
			Assert.Equal(1, Find<SliderPhone>(options, "sliderHardness").Maximum);
		}

		[Fact]
		public void VerticalSwitchTapAndCode()
		{
			var sw = Host(new VerticalSwitch());
			var states = new List<SwitchState>();
			// Both taps and states set from code are recorded, which gives the five-entry list
			// checked at the end.
			sw.StateChanged += s => states.Add(s);
			// Starts at Option2; a tap toggles between Option1 and Option2, and a tap from Off
			// goes to Option2.
			Assert.Equal(SwitchState.Option2, sw.State);
			var panel = Find<UIElement>(sw, "panelControls");
			PhoneInput.Tap(panel, new Point(10, 10));
			Assert.Equal(SwitchState.Option1, sw.State);
			Pump();
			PhoneInput.Tap(panel, new Point(10, 10));
			Assert.Equal(SwitchState.Option2, sw.State);
			sw.State = SwitchState.Off;
			// The Off state hides the back rectangle.
			Assert.Equal(Visibility.Collapsed, Find<UIElement>(sw, "rectBack").Visibility);
			PhoneInput.Tap(panel, new Point(10, 10));
			Assert.Equal(SwitchState.Option2, sw.State);
			sw.State = SwitchState.Option1;
			Pump();
			Assert.Equal(new[] { SwitchState.Option1, SwitchState.Option2, SwitchState.Off, SwitchState.Option2, SwitchState.Option1 }, states);
			// After the final Option1 and a pump, the controls rest at Y = -80.
			Assert.Equal(-80, Find<TranslateTransform>(sw, "transControls").Y);
		}

		[Fact]
		public void HorizontalSwitchTapAndCode()
		{
			var sw = Host(new HorizontalSwitch());
			int changed = 0;
			sw.StateChanged += () => changed++;
			var trans = Find<TranslateTransform>(sw, "rect1Trans");
			// A tap switches the state on and moves rect1Trans to X = 80; off puts it back to 0.
			PhoneInput.Tap(sw, new Point(10, 10));
			Pump();
			Assert.True(sw.State);
			Assert.Equal(80, trans.X);
			sw.State = false;
			Pump();
			Assert.Equal(0, trans.X);
			PhoneInput.Tap(sw, new Point(10, 10));
			Pump();
			Assert.True(sw.State);
			Assert.Equal(80, trans.X);
			PhoneInput.Tap(sw, new Point(10, 10));
			Pump();
			Assert.False(sw.State);
			Assert.Equal(0, trans.X);
			sw.State = true;
			Pump();
			Assert.Equal(80, trans.X);
			PhoneInput.Tap(sw, new Point(10, 10));
			Pump();
			Assert.Equal(0, trans.X);
			// Four taps and two code settings: every change raises StateChanged, whether it comes
			// from touch or from code.
			Assert.Equal(6, changed);
		}

		[Fact]
		public void BrushListSetInCodeAfterAScroll()
		{
			var list = Host(new BrushSelectControl());
			int changed = 0;
			list.SelectedBrushChanged += () => changed++;
			var tiles = Find<Panel>(list, "panelRoot");
			// A vertical drag that starts on a tile counts as a scroll, not a selection, so
			// nothing fires until CurrentBrush is set in code.
			PhoneInput.Press(tiles.Children[0], new Point(5, 5));
			PhoneInput.Move(new Point(5, 60));
			PhoneInput.Release(new Point(5, 60));
			Assert.Equal(0, changed);
			list.CurrentBrush = BrushType.Eraser;
			Assert.Equal(1, changed);
		}

		private sealed class ProgressBar : EasingProgressBar
		{
			/// <summary>
			/// The subclass exists to reach the protected GetTemplateChild and read the foreground
			/// rectangle.
			/// </summary>
			public Rectangle Fore { get { return (Rectangle)GetTemplateChild("rectFore"); } }
		}

		[Fact]
		public void EasingProgressBarShowsAPercentSetAsTheDependencyProperty()
		{
			var bar = Host(new ProgressBar { Width = 200 });
			// Set through the dependency property rather than a property setter, so the foreground
			// width must follow the property change itself.
			bar.SetValue(EasingProgressBar.PercentProperty, 50d);
			Assert.Equal(175, bar.Fore.Width, 3);
		}

		private static Color LinePixel(int x, int y)
		{
			// The line picker bitmap is stored row by row, 364 pixels wide; the alpha byte is
			// dropped and replaced by 255.
			int p = Globals.Bitmaps.LineColorPicker.Pixels[y * 364 + x];
			return Color.FromArgb(255, (byte)(p >> 16), (byte)(p >> 8), (byte)p);
		}

		[Fact]
		public void SmallColorPickerTouchAndCode()
		{
			var picker = Host(new SmallColorPicker());
			Color got = Colors.Transparent;
			picker.ColorSelected += (s, c) => got = c;
			var target = Find<UIElement>(picker, "panelTouchTarget");
			PhoneInput.Press(target, new Point(100, 20));
			// Both the press and the final release report the pixel under the finger, and Color
			// keeps the last one.
			Assert.Equal(LinePixel(100, 20), got);
			PhoneInput.Move(new Point(300, 50));
			PhoneInput.Release(new Point(300, 50));
			Assert.Equal(LinePixel(300, 50), got);
			Assert.Equal(LinePixel(300, 50), picker.Color);

			var marker = Find<UIElement>(picker, "panelMarker");
			Color c = LinePixel(200, 30);
			picker.Color = c;
			// The marker sits 16 to the left of and above its point, so its position plus 16 must
			// land on a pixel of the chosen colour.
			int mx = (int)Canvas.GetLeft(marker) + 16, my = (int)Canvas.GetTop(marker) + 16;
			Assert.Equal(c, LinePixel(mx, my));
		}

		[Fact]
		public void SmallColorPickerVertTouchAndCode()
		{
			var picker = Host(new SmallColorPickerVert());
			Color got = Colors.Transparent;
			picker.ColorSelected += (s, c) => got = c;
			var target = Find<UIElement>(picker, "panelTouchTarget");
			PhoneInput.Press(target, new Point(10, 200));
			PhoneInput.Release(new Point(10, 200));
			// The vertical picker is turned: touch (x, y) reads bitmap pixel (y, 59 - x), so the
			// press at (10, 200) reads pixel (200, 49).
			Assert.Equal(LinePixel(200, 59 - 10), got);
			Color c = LinePixel(100, 30);
			picker.Color = c;
			var marker = Find<UIElement>(picker, "panelPicker");
			int x = (int)Canvas.GetLeft(marker), y = (int)Canvas.GetTop(marker);
			// The same mapping is applied to the marker position to read back the chosen colour.
			Assert.Equal(c, LinePixel(y, 59 - x));
		}

		private static Color WheelPixel(int x, int y)
		{
			// The wheel bitmap is 291 pixels wide and keeps its alpha byte.
			int p = Globals.BitmapColorWheel.Pixels[y * 291 + x];
			return Color.FromArgb((byte)(p >> 24), (byte)(p >> 16), (byte)(p >> 8), (byte)p);
		}

		[Fact]
		public void WheelPickerTouchFineAndCode()
		{
			var picker = Host(new CustomWheelColorPicker());
			Color got = Colors.Transparent;
			picker.ColorSelected += (s, c) => got = c;
			var target = Find<UIElement>(picker, "panelTouchTarget");
			PhoneInput.Press(target, new Point(200, 100));
			PhoneInput.Release(new Point(200, 100));
			Assert.Equal(WheelPixel(200, 100), got);
			Assert.Equal(200, picker.ColorX);

			var fine = Find<UIElement>(picker, "panelFineColor");
			PhoneInput.Press(fine, new Point(145, 48));
			PhoneInput.Release(new Point(145, 48));
			Color w = WheelPixel(200, 100);
			// On the fine strip, l = 48 / 96 = 0.5 blends the wheel colour toward white and d = 1
			// - 145 / 291 ≈ 0.502 darkens it. For a wheel red of 100, (byte)(127.5 + 50) = 177,
			// and 177 × 0.502 ≈ 88.8, which becomes 88.
			float l = 48 / 96f, d = 1 - 145 / 291f;
			byte r = (byte)((byte)(255 * l + w.R * (1 - l)) * d);
			Assert.Equal(r, got.R);

			Color target2 = Color.FromArgb(255, 30, 160, 90);
			picker.Color = target2;
			Color back = picker.Color;
			// A colour set in code is found on the wheel only approximately, so the channel
			// differences may add up to 24.
			Assert.InRange(Math.Abs(back.R - 30) + Math.Abs(back.G - 160) + Math.Abs(back.B - 90), 0, 24);
			var marker = Find<UIElement>(picker, "markerMain");
			// The main marker is centred on ColorX with a 16-pixel offset.
			Assert.Equal(picker.ColorX - 16, Canvas.GetLeft(marker));
		}

		[Fact]
		public void RecentSavedColorsLoadAndSave()
		{
			var wheel = Host(new CustomWheelColorPicker());
			var recent = Host(new RecentSavedColorsControl());
			recent.ColorPicker = wheel;
			Color got = Colors.Transparent;
			wheel.ColorSelected += (s, c) => got = c;
			var rec1 = Find<UIElement>(recent, "rec1");
			PhoneInput.Tap(rec1, new Point(5, 5));
			// rec1 shows entry 5 of the recent list; tapping it sends that colour to the wheel
			// within the same 24 tolerance.
			Color expected = Globals.RecentAndSavedColors[5].Color;
			Assert.InRange(Math.Abs(got.R - expected.R) + Math.Abs(got.G - expected.G) + Math.Abs(got.B - expected.B), 0, 24);

			PhoneInput.Tap(Find<UIElement>(wheel, "panelTouchTarget"), new Point(60, 145));
			var chk = Find<CheckBox>(recent, "chkSave");
			chk.IsChecked = true;
			// With chkSave checked, tapping r2 stores the wheel's current colour in slot 7 of both
			// lists and unchecks the box.
			PhoneInput.Tap(Find<UIElement>(recent, "r2"), new Point(5, 5));
			Assert.Equal(wheel.Color, Globals.RecentAndSavedColors[7].Color);
			Assert.Equal(wheel.Color, Globals.RecentAndSavedBrushes[7].Color);
			Assert.False(chk.IsChecked == true);
		}

		[Fact]
		public void GradientEditAddMoveSelectDelete()
		{
			Globals.TutorialGradientShown = true;
			var edit = Host(new GradientEdit());
			var hit = Find<UIElement>(edit, "gridGradientHit");
			int changes = 0, requests = 0;
			edit.ValueChanged += (s, g) => changes++;
			edit.RequestColorPicker += (s, e) => requests++;
			edit.Gradients.Add(new GradientInfo(0, Colors.Black));
			edit.Gradients.Add(new GradientInfo(1, Colors.White));
			edit.RecreateGradients();
			// A tap in the middle of the hit grid adds a third stop at offset 0.5, at index 2,
			// with a colour halfway between black and white (R 126 to 128).
			PhoneInput.Press(hit, new Point(193.5, 30));
			PhoneInput.Release(new Point(193.5, 30));
			Assert.Equal(3, edit.Gradients.Count);
			Assert.Equal(0.5f, edit.Gradients[2].Offset, 3);
			Assert.InRange((int)edit.Gradients[2].Color.R, 126, 128);

			var marks = Find<Canvas>(edit, "panelMarks");
			var mark = (GradientMark)marks.Children[2];
			// Tapping a mark selects it and requests the colour picker once; CurrentColor then
			// goes to the selected stop.
			PhoneInput.Press(mark, new Point(0, 70));
			PhoneInput.Release(new Point(0, 70));
			Assert.Equal(1, requests);
			Assert.True(mark.IsSelected);
			edit.CurrentColor = Color.FromArgb(255, 255, 0, 0);
			Assert.Equal(Color.FromArgb(255, 255, 0, 0), edit.Gradients[2].Color);

			PhoneInput.Press(mark, new Point(0, 70));
			// Forty 2-pixel moves to the right, 80 pixels in all, must take the stop's offset
			// beyond 0.6.
			for (int i = 1; i <= 40; i++)
				PhoneInput.Move(new Point(i * 2, 70));
			PhoneInput.Release(new Point(80, 70));
			Assert.True(edit.Gradients[2].Offset > 0.6f);

			PhoneInput.Press(mark, new Point(0, 70));
			// Pulling the mark 100 pixels down removes both the stop and its mark.
			PhoneInput.Move(new Point(0, 100));
			PhoneInput.Move(new Point(0, 170));
			PhoneInput.Release(new Point(0, 170));
			Assert.Equal(2, edit.Gradients.Count);
			Assert.Equal(2, marks.Children.Count);
			Pump();

			// one big pull
			var mark0 = (GradientMark)marks.Children[0];
			// A single 130-pixel pull with no intermediate move also removes the stop, leaving
			// only the last one.
			PhoneInput.Press(mark0, new Point(0, 70));
			PhoneInput.Move(new Point(0, 200));
			PhoneInput.Release(new Point(0, 200));
			Assert.Single(edit.Gradients);
			edit.CurrentColor = Colors.Black;

			// a new list drops the selection, so no stop of it takes the colour
			edit.Gradients = new List<GradientInfo> { new GradientInfo(0, Colors.White) };
			edit.RecreateGradients();
			edit.CurrentColor = Color.FromArgb(255, 255, 0, 0);
			Assert.Equal(Colors.White, edit.Gradients[0].Color);
		}

		private static CropDialog NewCrop(out AdornerPhone adorner)
		{
			var crop = new CropDialog();
			// An 800 by 600 bitmap; the crop adorner is the first child of panelDisplay.
			crop.SetBitmap(new WriteableBitmap(800, 600));
			var panel = (Panel)crop.FindName("panelDisplay");
			adorner = (AdornerPhone)panel.Children[0];
			return crop;
		}

		[Fact]
		public void CropDialogFitPanPinch()
		{
			var crop = Host(NewCrop(out var adorner));
			var image = Find<Image>(crop, "image");
			var transform = Find<CompositeTransform>(crop, "transform");
			// The image is fitted at 428 by 321, keeping the bitmap's 4:3 ratio, and the adorner
			// covers the same horizontal span.
			Assert.Equal(428, image.Width, 3);
			Assert.Equal(321, image.Height, 3);
			Assert.Equal(24, transform.TranslateX, 3);
			Assert.Equal(210.5, transform.TranslateY, 3);
			Assert.Equal(24, adorner.X, 3);
			Assert.Equal(428, adorner.Width, 3);

			var top = Find<UIElement>(crop, "topRect");
			// Dragging topRect by (50, 30) pans the image by the same amount: TranslateX goes from
			// 24 to 74 and TranslateY from 210.5 to 240.5.
			PhoneInput.Press(top, new Point(100, 300));
			PhoneInput.Move(new Point(150, 330));
			PhoneInput.Release(new Point(150, 330));
			Assert.Equal(74, transform.TranslateX, 3);
			Assert.Equal(240.5, transform.TranslateY, 3);

			// Only pinch gestures are enabled, so the simulated pinch is what ProcessTouchGestures
			// reads.
			TouchPanel.EnabledGestures = GestureType.Pinch | GestureType.PinchComplete;
			// fingers around the image centre (288, 401), spread to twice the distance
			GestureInput.Pinch(new Point(238, 401), new Point(338, 401), new Point(188, 401), new Point(388, 401), 4);
			crop.ProcessTouchGestures();
			// Doubling the finger distance from 100 to 200 doubles the width from 428 to 856. The
			// centre at 288 stays fixed, so TranslateX becomes 288 - 428 = -140.
			Assert.Equal(856, image.Width, 2);
			Assert.Equal(288 - 428, transform.TranslateX, 2);
			Assert.Equal(0, transform.Rotation, 3);

			// a turn of 30 degrees
			GestureInput.Pinch(new Point(188, 401), new Point(388, 401), new Point(288 - 100 * Math.Cos(Math.PI / 6), 401 - 100 * Math.Sin(Math.PI / 6)), new Point(288 + 100 * Math.Cos(Math.PI / 6), 401 + 100 * Math.Sin(Math.PI / 6)), 3);
			crop.ProcessTouchGestures();
			Pump();
			// The turn keeps the finger distance at 200, so only the rotation changes; it is read
			// after a pump.
			Assert.Equal(30, transform.Rotation, 2);
			Assert.Equal(856, image.Width, 2);

			// zoom capped
			GestureInput.Pinch(new Point(280, 400), new Point(290, 400), new Point(0, 400), new Point(480, 400), 2);
			crop.ProcessTouchGestures();
			// Spreading the fingers from 10 to 480 would be 48 times; the width stops at 20 times
			// the bitmap width, 16000.
			Assert.Equal(800 * 20, image.Width, 1);
		}

		[Fact]
		public void CropDialogPresets()
		{
			var crop = Host(NewCrop(out var adorner));
			var chk = Find<CheckBox>(crop, "chkAspect");
			var expected = new Dictionary<string, double>
			{
				{ "btnFacebookCover", 851.0 / 315 },
				{ "btnPhone", 480.0 / 800 },
				{ "btnSquare", 1 },
				{ "btnDesktop", 4.0 / 3 },
				{ "btnMovie", 16.0 / 9 },
				{ "btnOriginal", 800.0 / 600 },
			};
			foreach (var pair in expected)
			{
				// For each preset, checking the aspect box opens the selector and a choice closes
				// it, leaving the adorner at the preset's ratio.
				PhoneInput.Tap(chk, new Point(5, 5));
				Assert.True(chk.IsChecked == true);
				var holder = Find<ContentControl>(crop, "ctlCropHolder");
				var select = (CropSelectControl)holder.Content;
				Assert.Equal(Visibility.Visible, select.Visibility);
				var button = Find<RadioButton>(select, pair.Key);
				PhoneInput.Tap(button, new Point(5, 5));
				Pump();
				Assert.Equal(pair.Value, adorner.Width / adorner.Height, 3);
				Assert.Equal(Visibility.Collapsed, select.Visibility);
				var thumb = (UIElement)adorner.FindName("resize11");
				PhoneInput.Press(thumb, new Point(0, 0));
				PhoneInput.Move(new Point(-40, 5));
				PhoneInput.Release(new Point(-40, 5));
				double ratio = adorner.Width / adorner.Height;
				// Dragging the resize11 thumb keeps every fixed ratio, but it changes the ratio
				// after btnOriginal.
				if (pair.Key == "btnOriginal")
					Assert.NotEqual(pair.Value, ratio, 3);
				else
					Assert.Equal(pair.Value, ratio, 3);
			}
		}
	}
}
