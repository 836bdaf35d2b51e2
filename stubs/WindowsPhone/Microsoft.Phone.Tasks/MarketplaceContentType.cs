// Stand-in for the phone platform: Microsoft.Phone.Tasks.MarketplaceContentType.
namespace Microsoft.Phone.Tasks
{
	public enum MarketplaceContentType
	{
		Applications = 1,
		Music = 2,
	}
}
