// Stand-in for the phone platform: Microsoft.Phone.Tasks.PhotoChooserTask, answered with the picture file the host was given.
using System.IO;

namespace Microsoft.Phone.Tasks
{
	/// <summary>
	/// Answers OK with PhoneHostSettings.PictureFile, or Cancel when the host gave none; a file that cannot be read is
	/// answered with Cancel and the Error.
	/// </summary>
	public sealed class PhotoChooserTask : ChooserBase<PhotoResult>
	{
		public bool ShowCamera { get; set; }

		internal override string Describe()
		{
			return "PhotoChooserTask ShowCamera=" + ShowCamera;
		}

		internal override PhotoResult Answer()
		{
			return AnswerWithHostPicture();
		}

		internal static PhotoResult AnswerWithHostPicture()
		{
			string file = PhoneHostSettings.PictureFile;
			if (string.IsNullOrEmpty(file))
			{
				return new PhotoResult(TaskResult.Cancel);
			}
			try
			{
				string path = Path.GetFullPath(file);
				return new PhotoResult(TaskResult.OK)
				{
					ChosenPhoto = new MemoryStream(File.ReadAllBytes(path), false),
					OriginalFileName = path,
				};
			}
			catch (IOException ex)
			{
				return new PhotoResult(TaskResult.Cancel) { Error = ex };
			}
			catch (System.UnauthorizedAccessException ex)
			{
				return new PhotoResult(TaskResult.Cancel) { Error = ex };
			}
		}
	}
}
