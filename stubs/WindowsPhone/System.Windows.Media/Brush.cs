// Stand-in for the phone platform: System.Windows.Media.Brush (never painted).
namespace System.Windows.Media
{
	public abstract class Brush : DependencyObject
	{
	}
}
