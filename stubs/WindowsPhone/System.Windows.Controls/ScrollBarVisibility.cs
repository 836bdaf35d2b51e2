// Stand-in for the phone platform: System.Windows.Controls.ScrollBarVisibility.
namespace System.Windows.Controls
{
	public enum ScrollBarVisibility
	{
		Disabled = 0,
		Auto = 1,
		Hidden = 2,
		Visible = 3,
	}
}
