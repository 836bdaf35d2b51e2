// Stand-in for the phone platform: Microsoft.Phone.Tasks.MarketplaceReviewTask; the review page is recorded and printed.
namespace Microsoft.Phone.Tasks
{
	public sealed class MarketplaceReviewTask
	{
		public void Show()
		{
			ShownTasks.Add(this, "MarketplaceReviewTask (this app)");
		}
	}
}
