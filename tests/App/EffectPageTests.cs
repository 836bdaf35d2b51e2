using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
	public class EffectPageTests : IDisposable
	{
		private const int Sepia = 6;
		private const int Mirror = 24;
		private const int Negative = 32;
		private const int GradientMap = 44;

		private readonly string _picture = Path.Combine(Path.GetTempPath(), "effect-test-" + Guid.NewGuid().ToString("N") + ".jpg");

		public EffectPageTests()
		{
			Pictures.WriteJpeg(_picture, 120, 90, (x, y) => (30 + x, 120, 200 - x));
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
			File.Delete(_picture);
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
			Tap(Program.Find(path));
		}

		private static void Tap(UIElement element)
		{
			PhoneInput.Tap(element, new Point(1, 1));
			Pump();
		}

		private static void Back()
		{
			PhoneInput.Back();
			Pump();
		}

		private static void ChooseEffect(int button)
		{
			Tap("barEffects/rootPanel");
			Tap(((Panel)Program.Find("panel1")).Children[button]);
			Assert.IsType<EffectPage>(PhoneLifetime.RootFrame.Content);
		}

		/// <summary>
		/// Drags over the picture between two of its points.
		/// </summary>
		private static void Paint(int x1, int y1, int x2, int y2)
		{
			var frame = (ImageFrame)Program.Find("imageFrame");
			int fx1, fy1, fx2, fy2;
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
			Paint(10, 45, 20, 45);
			Tap("btnSave");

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
			Assert.Equal(before[45 * 120 + 19], Pixel(100, 45));
			Assert.Equal(before[45 * 120 + 10], Pixel(10, 45));
		}
	}
}
