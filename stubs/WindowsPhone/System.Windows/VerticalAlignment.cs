// Stand-in for the phone platform: System.Windows.VerticalAlignment.
namespace System.Windows
{
	public enum VerticalAlignment
	{
		Top,
		Center,
		Bottom,
		Stretch,
	}
}
