// Stand-in for the phone platform: System.Windows.Media.Imaging.BitmapSource, pixels decoded for real (StbImageSharp).
using System.IO;
using StbImageSharp;

namespace System.Windows.Media.Imaging
{
	public abstract class BitmapSource : ImageSource
	{
		private int[] _pixels = new int[0];

		public int PixelWidth { get; private set; }

		public int PixelHeight { get; private set; }

		/// <summary>
		/// Premultiplied ARGB32, row by row.
		/// </summary>
		internal int[] PixelData
		{
			get { return _pixels; }
		}

		/// <summary>
		/// Decodes a JPEG, PNG, BMP or GIF picture and takes its size and pixels.
		/// </summary>
		public void SetSource(Stream streamSource)
		{
			ImageResult image = ImageResult.FromStream(streamSource, ColorComponents.RedGreenBlueAlpha);
			int[] pixels = new int[image.Width * image.Height];
			for (int i = 0; i < pixels.Length; i++)
			{
				int a = image.Data[i * 4 + 3];
				pixels[i] = (a << 24) | (image.Data[i * 4] * a / 255 << 16) | (image.Data[i * 4 + 1] * a / 255 << 8) | (image.Data[i * 4 + 2] * a / 255);
			}
			SetPixels(image.Width, image.Height, pixels);
			OnSourceSet();
		}

		internal void SetPixels(int width, int height, int[] pixels)
		{
			PixelWidth = width;
			PixelHeight = height;
			_pixels = pixels;
		}

		internal virtual void OnSourceSet()
		{
		}
	}
}
