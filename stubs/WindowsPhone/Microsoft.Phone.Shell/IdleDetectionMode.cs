// Stand-in for the phone platform: Microsoft.Phone.Shell.IdleDetectionMode.
namespace Microsoft.Phone.Shell
{
	public enum IdleDetectionMode
	{
		Enabled,
		Disabled,
	}
}
