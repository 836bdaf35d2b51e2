// Stand-in for the phone platform: System.Windows.Media.ImageSource, the base of bitmap sources.
namespace System.Windows.Media
{
	public abstract class ImageSource : DependencyObject
	{
	}
}
