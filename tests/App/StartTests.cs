using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FantasiaPhone;
using Xunit;

namespace Tests.App
{
	/// <summary>
	/// The start command, run as a user runs it, twice, with its own isolated storage.
	/// </summary>
	public class StartTests : IDisposable
	{
		internal const string Open = "tap barFile/rootPanel\ntap btnOpen\nwait 300\n";
		internal readonly string _folder = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));

		public StartTests()
		{
			Directory.CreateDirectory(_folder);
			Pictures.WriteJpeg(Path.Combine(_folder, "picture.jpg"), 200, 150, (x, y) => (x, y, 128));
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		internal string Start(string input)
		{
			var start = new ProcessStartInfo("dotnet")
			{
				WorkingDirectory = _folder,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
			};
			start.ArgumentList.Add(typeof(PhoneHost.Program).Assembly.Location);
			start.ArgumentList.Add("picture.jpg");
			start.Environment["XDG_DATA_HOME"] = Path.Combine(_folder, "data");
			using (Process host = Process.Start(start))
			{
				host.StandardInput.Write(input);
				host.StandardInput.Close();
				string output = host.StandardOutput.ReadToEnd();
				Assert.True(host.WaitForExit(60000));
				return output;
			}
		}

		/// <summary>
		/// The brush panel's input that chooses a brush, with the panel's other taps before Back.
		/// </summary>
		internal static string Brush(int index, string panel = "")
		{
			return "tap barBrush/rootPanel\ntap listBrush/panelRoot/" + index + "\n" + panel + "back\n";
		}

		internal StbImageSharp.ImageResult Screen(string screen)
		{
			return Pictures.Read(Path.Combine(_folder, screen));
		}

		/// <summary>
		/// How much a stroke changed a part of a screen: the sum of the channel differences from the screen before it (or
		/// from white).
		/// </summary>
		internal int Stroke(string screen, string before, int left, int top, int right, int bottom)
		{
			var painted = Pictures.Read(Path.Combine(_folder, screen));
			byte[] under = before == null ? null : Pictures.Read(Path.Combine(_folder, before)).Data;
			int sum = 0;
			for (int y = top; y < bottom; y++)
			{
				for (int x = left; x < right; x++)
				{
					for (int c = 0; c < 3; c++)
					{
						int i = (y * painted.Width + x) * 4 + c;
						sum += Math.Abs(painted.Data[i] - (under == null ? 255 : under[i]));
					}
				}
			}
			return sum;
		}

		[Fact]
		public void ClosedAndStartedAgainTheAppComesBackAsItWas()
		{
			// A colour picked and only the size slider moved: the untouched sliders must come back as they were too.
			string first = Start("tap barBrush/rootPanel\ntap colorPickerVert/panelTouchTarget 30 300\ntap sliderSize/LayoutRoot 400 10\nback\n" +
				"tap barFile/rootPanel\ntap btnOpen\nwait 300\nscreen opened.png\ndrag frameRoot 150 340 300 450\nscreen edited.png\nclose\n");
			Assert.True(File.Exists(Path.Combine(_folder, "edited.png")), first);

			// The same stroke again, then another face chosen in the brush panel.
			Start("wait 300\nscreen restarted.png\ntap barFile/rootPanel\ntap btnOpen\nwait 300\ndrag frameRoot 150 340 300 450\nscreen repainted.png\n" +
				"tap barBrush/rootPanel\ntap ctlBrushFaces/panel/2\nback\ntap barFile/rootPanel\ntap btnNew\ndrag frameRoot 100 400 380 400\nscreen painted.png\n");
			Start("tap barFile/rootPanel\ntap btnNew\ndrag frameRoot 100 400 380 400\nscreen painted-again.png\n");

			Assert.Equal(File.ReadAllBytes(Path.Combine(_folder, "edited.png")), File.ReadAllBytes(Path.Combine(_folder, "restarted.png")));
			double repainted = (double)Stroke("repainted.png", "opened.png", 140, 330, 310, 460) / Stroke("edited.png", "opened.png", 140, 330, 310, 460);
			Assert.InRange(repainted, 0.8, 1.25);
			double paintedAgain = (double)Stroke("painted-again.png", null, 100, 370, 380, 430) / Stroke("painted.png", null, 100, 370, 380, 430);
			Assert.InRange(paintedAgain, 0.8, 1.25);

			var painted = Pictures.Read(Path.Combine(_folder, "painted.png"));
			int stroke = Enumerable.Range(100, 280).Select(x => (400 * painted.Width + x) * 4).First(i => painted.Data[i] != 255 || painted.Data[i + 1] != 255);
			int picked = Globals.Bitmaps.LineColorPicker.Pixels[29 * 364 + 300];
			int strokePixel = (painted.Data[stroke] << 16) | (painted.Data[stroke + 1] << 8) | painted.Data[stroke + 2];
			Assert.InRange(Math.Abs(Painting.Hue(strokePixel) - Painting.Hue(picked)), 0, 20);
		}

		[Fact]
		public void BrushesWorkOnThePictureAsItIsAfterNewOpenUndoRedoAndASavedEffect()
		{
			// A blue picture of the size New makes; the red paint brush at first.
			Pictures.WriteJpeg(Path.Combine(_folder, "picture.jpg"), 480, 800, (x, y) => (40, 60, 200));
			Start(Open + "drag frameRoot 60 150 420 150\ntap barUndo/rootPanel\ndrag frameRoot 60 250 420 250\ntap barRedo/rootPanel\nscreen redo.png\n" +
				"drag frameRoot 60 350 420 350\ntap barEffects/rootPanel\ntap panel1/32\ndrag frameRoot 0 500 480 500\ndrag frameRoot 0 520 480 520\ntap btnSave\nback\ndrag frameRoot 60 510 420 510\nscreen negative.png\n" +
				"tap barFile/rootPanel\ntap btnNew\ndrag frameRoot 60 400 420 400\nscreen new.png\n" +
				Brush(4) + "drag frameRoot 60 600 420 600\n" + Open + "screen opened.png\ndrag frameRoot 60 600 420 600\nscreen erased.png\n" +
				Brush(3) + Open + "drag frameRoot 60 200 420 200\ndrag frameRoot 60 200 420 200\n" + Brush(15) +
				"drag frameRoot 60 700 420 700\ntap barUndo/rootPanel\ndrag frameRoot 60 200 420 200\ndrag frameRoot 60 400 420 400\nscreen eye.png\n" +
				"tap barBrush/rootPanel\ntap listBrush/panelRoot/0\ntap ctlPaintMode/radioSmear\nback\ndrag frameRoot 60 300 420 300\ndrag frameRoot 60 340 420 340\n" +
				"tap barFile/rootPanel\ntap btnNew\ndrag frameRoot 60 300 420 300\ndrag frameRoot 60 340 420 340\nscreen smear.png\n");
			Func<string, int, int, (int R, int G, int B)> at = (screen, x, y) => Pictures.At(Screen(screen), x, y);

			// Redo after Undo and a new stroke keeps the new stroke; the undone one stays undone.
			Assert.InRange(at("redo.png", 240, 150).R, 30, 50);
			Assert.InRange(at("redo.png", 240, 250).R, 150, 255);
			// A stroke after a saved Negative blends with the negated picture, (207, 189, 61), not the one before.
			Assert.InRange(at("negative.png", 240, 510).G, 20, 180);
			// On the white picture of New the red paint is a tint of white, and the eraser used before Open brings back
			// the picture opened, not the one it was used on.
			var painted = at("new.png", 240, 400);
			Assert.True(painted.R > 240 && painted.G < 200 && Math.Abs(painted.G - painted.B) < 10, painted.ToString());
			Assert.Equal(0, Stroke("erased.png", "opened.png", 60, 580, 420, 620));
			// Eye colour over the undone stroke is the eye colour anywhere else.
			Assert.Equal(at("eye.png", 240, 400), at("eye.png", 240, 200));
			// Smearing the white picture of New leaves it white.
			Assert.Equal(0, Stroke("smear.png", null, 0, 250, 480, 400));
		}
	}
}
