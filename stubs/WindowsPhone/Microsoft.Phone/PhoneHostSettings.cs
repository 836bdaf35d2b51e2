// Stand-in for the phone platform: what the host gives the phone's device parts (the photo library, the media library).
using System.IO;

namespace Microsoft.Phone
{
	public static class PhoneHostSettings
	{
		/// <summary>
		/// The picture PhotoChooserTask and CameraCaptureTask answer with; null: they answer TaskResult.Cancel.
		/// </summary>
		public static string PictureFile { get; set; }

		/// <summary>
		/// Where MediaLibrary.SavePicture writes its JPEG files (created when needed); by default "PhoneMediaLibrary"
		/// in the user's temporary folder.
		/// </summary>
		public static string MediaLibraryFolder { get; set; } = Path.Combine(Path.GetTempPath(), "PhoneMediaLibrary");
	}
}
