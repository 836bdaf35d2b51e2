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
	/// CropPage as the user reaches it: effects, crop, on a 200 x 150 picture shown 428 wide.
	/// </summary>
	public class CropPageTests : AppSession
	{
		private readonly int[] _original;

		public CropPageTests() : base(200, 150, (x, y) => (x, y, 128))
		{
			OpenPicture();
			_original = Globals.MainImage.CommitSurface.CloneData();
			Tap("barEffects/rootPanel");
			Tap("btnCrop");
			Assert.IsType<CropPage>(PhoneLifetime.RootFrame.Content);
		}

		private static void Drag(string path, double dx, double dy)
		{
			Painting.Drag(Program.Find(path), new Point(0, 0), new Point(dx, dy));
		}

		private void AssertPicture(int width, int height, Func<int, int, int> sourceIndex)
		{
			Assert.Equal(width, Globals.MainImage.Width);
			Assert.Equal(height, Globals.MainImage.Height);
			int[] pixels = Globals.MainImage.CommitSurface.Pixels;
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Assert.Equal(_original[sourceIndex(x, y)], pixels[y * width + x]);
				}
			}
		}

		[Fact]
		public void CropToTheFrameDraggedByItsCornersThenUndo()
		{
			var image = (Image)Program.Find("image");
			Assert.NotNull(image.CacheMode);

			// 2.14 screen units a pixel: the frame loses 20 x 10 pixels at the top left, 50 x 50 at the bottom right
			Drag("resize00", 42.8, 21.4);
			Drag("resize11", -107, -107);
			Tap("btnOk");
			Assert.Null(image.Source);
			AssertPicture(130, 90, (x, y) => (y + 10) * 200 + x + 20);

			PhoneInput.Back();
			Pump();
			Tap("barUndo/rootPanel");
			Assert.Equal(_original, Globals.MainImage.CommitSurface.Pixels);
		}

		[Fact]
		public void SquareOfThePictureTurnedAndMirrored()
		{
			var buttons = ((Panel)((Panel)Program.Find("panelFree")).Children[0]).Children;
			Tap(buttons[2]);
			Tap(buttons[0]);
			Tap("chkAspect");
			Tap("btnSquare");

			Tap("chkAspect");
			var list = (UIElement)((ContentControl)Program.Find("ctlCropHolder")).Content;
			Assert.True(PhoneInput.Back());
			Pump();
			Assert.Equal(Visibility.Collapsed, list.Visibility);
			Assert.Equal(Visibility.Collapsed, Program.Find("panelSave").Visibility);

			Tap("btnOk");
			// turned left and mirrored, the picture shows its columns as rows; the square is its middle
			AssertPicture(150, 150, (x, y) => x * 200 + y + 25);
		}
	}
}
