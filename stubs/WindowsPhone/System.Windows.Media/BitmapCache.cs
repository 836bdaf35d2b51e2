// Stand-in for the phone platform: System.Windows.Media.BitmapCache (kept, nothing is cached).
namespace System.Windows.Media
{
	public sealed class BitmapCache : CacheMode
	{
	}
}
