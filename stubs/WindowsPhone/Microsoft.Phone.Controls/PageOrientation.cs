// Stand-in for the phone platform: Microsoft.Phone.Controls.PageOrientation and SupportedPageOrientation.
namespace Microsoft.Phone.Controls
{
	public enum PageOrientation
	{
		None = 0,
		Portrait = 1,
		Landscape = 2,
		PortraitUp = 5,
		PortraitDown = 9,
		LandscapeLeft = 18,
		LandscapeRight = 34,
	}

	public enum SupportedPageOrientation
	{
		Portrait = 1,
		Landscape = 2,
		PortraitOrLandscape = 3,
	}
}
