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
	}
}
