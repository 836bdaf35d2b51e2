// Stand-in for the phone platform: Microsoft.Phone.Tasks.MarketplaceDetailTask; the store page is recorded and printed.
namespace Microsoft.Phone.Tasks
{
	/// <summary>
	/// A null ContentIdentifier stands for the app's own store page.
	/// </summary>
	public sealed class MarketplaceDetailTask
	{
		public string ContentIdentifier { get; set; }

		public MarketplaceContentType ContentType { get; set; } = MarketplaceContentType.Applications;

		public void Show()
		{
			ShownTasks.Add(this, "MarketplaceDetailTask ContentIdentifier=" + (ContentIdentifier ?? "(this app)") + " ContentType=" + ContentType);
		}
	}
}
