// Stand-in for the phone platform: pixel work shared by PictureDecoder and Extensions (resampling, JPEG encoding).
using System;
using System.IO;
using StbImageWriteSharp;

namespace Microsoft.Phone
{
	internal static class JpegPixels
	{
		/// <summary>
		/// Resamples premultiplied ARGB32 pixels: each new pixel is the mean of the source pixels it covers (at least the
		/// one under its centre).
		/// </summary>
		internal static int[] Resize(int[] pixels, int width, int height, int newWidth, int newHeight)
		{
			if (newWidth == width && newHeight == height)
			{
				return (int[])pixels.Clone();
			}
			int[] result = new int[newWidth * newHeight];
			if (width == 0 || height == 0)
			{
				return result;
			}
			double scaleX = (double)width / newWidth;
			double scaleY = (double)height / newHeight;
			for (int y = 0; y < newHeight; y++)
			{
				int y0 = Math.Min(height - 1, (int)(y * scaleY));
				int y1 = Math.Max(y0 + 1, Math.Min(height, (int)Math.Ceiling((y + 1) * scaleY)));
				for (int x = 0; x < newWidth; x++)
				{
					int x0 = Math.Min(width - 1, (int)(x * scaleX));
					int x1 = Math.Max(x0 + 1, Math.Min(width, (int)Math.Ceiling((x + 1) * scaleX)));
					long a = 0, r = 0, g = 0, b = 0;
					for (int sy = y0; sy < y1; sy++)
					{
						int row = sy * width;
						for (int sx = x0; sx < x1; sx++)
						{
							int p = pixels[row + sx];
							a += (p >> 24) & 0xFF;
							r += (p >> 16) & 0xFF;
							g += (p >> 8) & 0xFF;
							b += p & 0xFF;
						}
					}
					long count = (long)(y1 - y0) * (x1 - x0);
					long half = count / 2;
					result[y * newWidth + x] = (int)(((a + half) / count) << 24 | ((r + half) / count) << 16 | ((g + half) / count) << 8 | ((b + half) / count));
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the pixels as a baseline JPEG; colours are taken as they are premultiplied, so transparency comes out
		/// black.
		/// </summary>
		internal static void WriteJpeg(int[] pixels, int width, int height, Stream target, int quality)
		{
			byte[] rgb = new byte[width * height * 3];
			for (int i = 0; i < width * height; i++)
			{
				int p = pixels[i];
				rgb[i * 3] = (byte)(p >> 16);
				rgb[i * 3 + 1] = (byte)(p >> 8);
				rgb[i * 3 + 2] = (byte)p;
			}
			new ImageWriter().WriteJpg(rgb, width, height, ColorComponents.RedGreenBlue, target, Math.Max(1, Math.Min(100, quality)));
		}
	}
}
