// Stand-in for the phone platform: Microsoft.Phone.Tasks.ShareLinkTask; the link is recorded and printed, not shared.
using System;

namespace Microsoft.Phone.Tasks
{
	public sealed class ShareLinkTask
	{
		public string Title { get; set; }

		public Uri LinkUri { get; set; }

		public string Message { get; set; }

		public void Show()
		{
			ShownTasks.Add(this, "ShareLinkTask Title=" + Title + " LinkUri=" + LinkUri?.OriginalString + " Message=" + Message);
		}
	}
}
