// Stand-in for the phone platform: Microsoft.Phone.Tasks.EmailComposeTask; the mail is recorded and printed, not sent.
namespace Microsoft.Phone.Tasks
{
	public sealed class EmailComposeTask
	{
		public string To { get; set; }

		public string Cc { get; set; }

		public string Bcc { get; set; }

		public string Subject { get; set; }

		public string Body { get; set; }

		public void Show()
		{
			ShownTasks.Add(this, "EmailComposeTask To=" + To + " Cc=" + Cc + " Bcc=" + Bcc + " Subject=" + Subject + " Body=" + Body);
		}
	}
}
