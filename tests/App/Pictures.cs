/*
 * Builds test pictures and reads them back. WriteJpeg fills a packed RGB buffer from a per-pixel
 * colour function and encodes it as a quality-100 JPEG. Read decodes a file into four-channel
 * RGBA, and At indexes a pixel of that result.
 */
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace Tests.App
{
	internal static class Pictures
	{
		public static void WriteJpeg(string file, int width, int height, Func<int, int, (int R, int G, int B)> color)
		{
			// Three bytes per pixel, row by row; the casts below truncate each channel to a byte,
			// so a value of 300 is stored as 44.
			var rgb = new byte[width * height * 3];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					var c = color(x, y);
					rgb[(y * width + x) * 3] = (byte)c.R;
					rgb[(y * width + x) * 3 + 1] = (byte)c.G;
					rgb[(y * width + x) * 3 + 2] = (byte)c.B;
				}
			}
			using (Stream stream = File.Create(file))
			{
				new ImageWriter().WriteJpg(rgb, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 100);
			}
		}

		public static (int R, int G, int B) At(ImageResult picture, int x, int y)
		{
			// Four bytes per pixel because Read always requests RGBA; the alpha byte at i + 3 is
			// ignored.
			int i = (y * picture.Width + x) * 4;
			return (picture.Data[i], picture.Data[i + 1], picture.Data[i + 2]);
		}

		public static ImageResult Read(string file)
		{
			using (Stream stream = File.OpenRead(file))
			{
				return ImageResult.FromStream(stream, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
		}
	}
}
