// Stand-in for the phone platform: Microsoft.Phone.Shell.IApplicationBar, the type of PhoneApplicationPage.ApplicationBar.
using System.Collections;

namespace Microsoft.Phone.Shell
{
	public interface IApplicationBar
	{
		bool IsVisible { get; set; }

		bool IsMenuEnabled { get; set; }

		IList Buttons { get; }

		IList MenuItems { get; }
	}
}
