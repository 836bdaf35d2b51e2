// Stand-in for the phone platform: System.Windows.Media.Imaging.Extensions (Microsoft.Phone's SaveJpeg/LoadJpeg), encoding with StbImageWriteSharp.
using System.IO;
using Microsoft.Phone;

namespace System.Windows.Media.Imaging
{
	public static class Extensions
	{
		/// <summary>
		/// Writes the bitmap, scaled to the target size, as a JPEG of that quality (0-100). The orientation is not used,
		/// as on the phone.
		/// </summary>
		public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
		{
			if (bitmap == null)
			{
				throw new ArgumentNullException(nameof(bitmap));
			}
			if (targetStream == null)
			{
				throw new ArgumentNullException(nameof(targetStream));
			}
			if (targetWidth <= 0 || targetHeight <= 0)
			{
				throw new ArgumentOutOfRangeException(targetWidth <= 0 ? nameof(targetWidth) : nameof(targetHeight));
			}
			int[] pixels = JpegPixels.Resize(bitmap.Pixels, bitmap.PixelWidth, bitmap.PixelHeight, targetWidth, targetHeight);
			JpegPixels.WriteJpeg(pixels, targetWidth, targetHeight, targetStream, quality);
		}

		/// <summary>
		/// Decodes the JPEG into the bitmap, which takes the picture's size.
		/// </summary>
		public static void LoadJpeg(this WriteableBitmap bitmap, Stream sourceStream)
		{
			if (bitmap == null)
			{
				throw new ArgumentNullException(nameof(bitmap));
			}
			if (sourceStream == null)
			{
				throw new ArgumentNullException(nameof(sourceStream));
			}
			bitmap.SetSource(sourceStream);
		}
	}
}
