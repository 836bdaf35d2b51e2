// Stand-in for the phone platform: System.Windows.Media.Imaging.BitmapImage, a picture decoded from a stream or a resource.
using System.IO;
using System.Windows.Resources;

namespace System.Windows.Media.Imaging
{
	public sealed class BitmapImage : BitmapSource
	{
		public BitmapImage()
		{
		}

		/// <summary>
		/// Loads the picture from a pack URI or a path beside the program; a missing one leaves the bitmap empty.
		/// </summary>
		public BitmapImage(Uri uriSource)
		{
			UriSource = uriSource;
			StreamResourceInfo resource = Application.GetResourceStream(uriSource);
			if (resource != null)
			{
				using (Stream stream = resource.Stream)
				{
					SetSource(stream);
				}
			}
		}

		public Uri UriSource { get; set; }
	}
}
