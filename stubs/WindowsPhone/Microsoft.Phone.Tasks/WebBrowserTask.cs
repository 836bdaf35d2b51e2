// Stand-in for the phone platform: Microsoft.Phone.Tasks.WebBrowserTask; the address is recorded and printed, not opened.
using System;

namespace Microsoft.Phone.Tasks
{
	public sealed class WebBrowserTask
	{
		public Uri Uri { get; set; }

		public void Show()
		{
			if (Uri == null)
			{
				throw new InvalidOperationException("WebBrowserTask.Uri is not set.");
			}
			ShownTasks.Add(this, "WebBrowserTask Uri=" + Uri.OriginalString);
		}
	}
}
