// Stand-in for the phone platform: System.Windows.Media.CacheMode (kept, nothing is cached).
namespace System.Windows.Media
{
	public abstract class CacheMode : DependencyObject
	{
	}
}
