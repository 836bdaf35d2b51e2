// Stand-in for the phone platform: Microsoft.Phone.Tasks.CameraCaptureTask; the "photo taken" is the host's picture file.
namespace Microsoft.Phone.Tasks
{
	/// <summary>
	/// Answers like PhotoChooserTask: OK with PhoneHostSettings.PictureFile, else Cancel.
	/// </summary>
	public sealed class CameraCaptureTask : ChooserBase<PhotoResult>
	{
		internal override string Describe()
		{
			return "CameraCaptureTask";
		}

		internal override PhotoResult Answer()
		{
			return PhotoChooserTask.AnswerWithHostPicture();
		}
	}
}
