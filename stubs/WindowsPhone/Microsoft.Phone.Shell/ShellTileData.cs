// Stand-in for the phone platform: Microsoft.Phone.Shell.ShellTileData, what a Start tile shows.
namespace Microsoft.Phone.Shell
{
	public abstract class ShellTileData
	{
		public string Title { get; set; }
	}
}
