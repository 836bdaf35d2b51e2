// Stand-in for the phone platform: blank pictures standing in for app art that is not in the sources.
using System.IO;
using StbImageWriteSharp;

namespace System.Windows.Resources
{
	internal static class PlaceholderArt
	{
		// Icons, thumbnails and frames alike get this size: enough to be seen and scaled, small to decode.
		private const int Size = 100;

		/// <summary>
		/// A blank picture (all pixels zero: transparent PNG, black JPEG, so a missing mask masks everything out) encoded
		/// as the path's extension says; null when the path does not name a picture.
		/// </summary>
		internal static Stream Open(string path)
		{
			string extension = Path.GetExtension(path).ToLowerInvariant();
			MemoryStream stream = new MemoryStream();
			ImageWriter writer = new ImageWriter();
			switch (extension)
			{
				case ".png":
					writer.WritePng(new byte[Size * Size * 4], Size, Size, ColorComponents.RedGreenBlueAlpha, stream);
					break;
				case ".jpg":
				case ".jpeg":
					writer.WriteJpg(new byte[Size * Size * 3], Size, Size, ColorComponents.RedGreenBlue, stream, 90);
					break;
				default:
					return null;
			}
			stream.Position = 0;
			return stream;
		}
	}
}
