// Stand-in for the phone platform: Microsoft.Phone.Shell.StandardTileData, a flip tile's front and back.
using System;

namespace Microsoft.Phone.Shell
{
	public class StandardTileData : ShellTileData
	{
		public Uri BackgroundImage { get; set; }

		public int? Count { get; set; }

		public string BackTitle { get; set; }

		public Uri BackBackgroundImage { get; set; }

		public string BackContent { get; set; }
	}
}
