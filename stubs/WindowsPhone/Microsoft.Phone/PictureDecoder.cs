// Stand-in for the phone platform: Microsoft.Phone.PictureDecoder, decoding for real through BitmapSource.SetSource.
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Microsoft.Phone
{
	public static class PictureDecoder
	{
		public static WriteableBitmap DecodeJpeg(Stream source)
		{
			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}
			WriteableBitmap bitmap = new WriteableBitmap(0, 0);
			bitmap.SetSource(source);
			return bitmap;
		}

		/// <summary>
		/// Decodes and, when the picture is larger, scales it down to fit within the maximum size, keeping its aspect.
		/// </summary>
		public static WriteableBitmap DecodeJpeg(Stream source, int maxPixelWidth, int maxPixelHeight)
		{
			WriteableBitmap bitmap = DecodeJpeg(source);
			int width = bitmap.PixelWidth;
			int height = bitmap.PixelHeight;
			double scale = 1;
			if (maxPixelWidth > 0 && width > maxPixelWidth)
			{
				scale = Math.Min(scale, (double)maxPixelWidth / width);
			}
			if (maxPixelHeight > 0 && height > maxPixelHeight)
			{
				scale = Math.Min(scale, (double)maxPixelHeight / height);
			}
			if (scale >= 1)
			{
				return bitmap;
			}
			int newWidth = Math.Max(1, Math.Min(maxPixelWidth > 0 ? maxPixelWidth : int.MaxValue, (int)Math.Round(width * scale)));
			int newHeight = Math.Max(1, Math.Min(maxPixelHeight > 0 ? maxPixelHeight : int.MaxValue, (int)Math.Round(height * scale)));
			WriteableBitmap scaled = new WriteableBitmap(newWidth, newHeight);
			Array.Copy(JpegPixels.Resize(bitmap.Pixels, width, height, newWidth, newHeight), scaled.Pixels, newWidth * newHeight);
			return scaled;
		}
	}
}
