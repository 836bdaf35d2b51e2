// Stand-in for the phone platform: Microsoft.Phone.Tasks.PhotoResult, the picture a photo chooser or the camera gave.
using System.IO;

namespace Microsoft.Phone.Tasks
{
	public class PhotoResult : TaskEventArgs
	{
		public PhotoResult()
		{
		}

		public PhotoResult(TaskResult taskResult)
			: base(taskResult)
		{
		}

		/// <summary>
		/// The picture's bytes (a stream of its own, at the start); null unless TaskResult is OK.
		/// </summary>
		public Stream ChosenPhoto { get; set; }

		public string OriginalFileName { get; set; }
	}
}
