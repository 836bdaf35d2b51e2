/*
 * Test helpers that build an ImageData from a per-pixel color function, attach a tool to it, play
 * a mouse stroke through the tool, drag across a UI element with simulated touch, and read pixels
 * back as colors or hues. Select has to run before Stroke so the tool already holds an image and a
 * cursor.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Fantasia;
using Fantasia.Tools;
using FantasiaPhone;

namespace Tests
{
	/// <summary>
	/// A picture and a tool driven the way ImageFrame drives them.
	/// </summary>
	internal static class Painting
	{
		public static ImageData NewImage(int width, int height, Func<int, int, int> color)
		{
			var bitmap = new WriteableBitmap(width, height);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					// Pixels are stored row by row, so with width 4 the point (1, 2) goes to index
					// 2 * 4 + 1 = 9.
					bitmap.Pixels[y * width + x] = color(x, y);
				}
			}
			return new ImageData(bitmap);
		}

		public static void Select(Tool tool, ImageData image)
		{
			tool.SetImage(image);
			tool.Selected(new NullCursor());
		}

		public static void Stroke(Tool tool, params Point[] points)
		{
			// The stroke needs at least one point, since points[0] is read even when nothing else
			// is.
			tool.MouseEnter(points[0], points[0]);
			tool.MouseLeftButtonDown(points[0], points[0]);
			for (int i = 1; i < points.Length; i++)
			{
				System.Threading.Thread.Sleep(2);
				tool.MouseMove(points[i], points[i]);
			}
			tool.MouseLeftButtonUp(points[points.Length - 1], points[points.Length - 1]);
		}

		public static double Hue(int pixel)
		{
			double r = (pixel >> 16) & 0xFF, g = (pixel >> 8) & 0xFF, b = pixel & 0xFF;
			// Gives the hue in degrees within [0, 360); pure green 0x00FF00 gives atan2(441.7,
			// -255), which is 120.
			return (Math.Atan2(Math.Sqrt(3) * (g - b), 2 * r - g - b) * 180 / Math.PI + 360) % 360;
		}

		/// <summary>
		/// A pixel rounded to steps of 10, for pictures that went through JPEG.
		/// </summary>
		public static Color Near(int pixel)
		{
			// Adding 5 before the integer division rounds half up: 124 becomes 120 and 125 becomes
			// 130.
			return Color.FromArgb((byte)(pixel >> 24), (byte)(((pixel >> 16 & 0xFF) + 5) / 10 * 10), (byte)(((pixel >> 8 & 0xFF) + 5) / 10 * 10), (byte)(((pixel & 0xFF) + 5) / 10 * 10));
		}

		public static void Drag(UIElement element, Point from, Point to)
		{
			PhoneInput.Press(element, from);
			for (int step = 1; step <= 10; step++)
			{
				System.Windows.Threading.Dispatcher.Pump(TimeSpan.FromMilliseconds(33));
				// Step 10 lands exactly on the target point.
				PhoneInput.Move(new Point(from.X + (to.X - from.X) * step / 10, from.Y + (to.Y - from.Y) * step / 10));
			}
			PhoneInput.Release(to);
			System.Windows.Threading.Dispatcher.Pump(TimeSpan.FromMilliseconds(33));
		}

		public static Color At(ImageData image, int x, int y)
		{
			int p = image.CommitSurface.Pixels[y * image.Width + x];
			// Each byte cast keeps only the low eight bits of the shifted value, which is one
			// channel.
			return Color.FromArgb((byte)(p >> 24), (byte)(p >> 16), (byte)(p >> 8), (byte)p);
		}
	}
}
