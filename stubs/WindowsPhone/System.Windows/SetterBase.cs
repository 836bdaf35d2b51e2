// Stand-in for the phone platform: System.Windows.SetterBase, the base of a style's setters.
namespace System.Windows
{
	public abstract class SetterBase : DependencyObject
	{
	}
}
