// Stand-in for the phone platform: System.Windows.Controls.Orientation.
namespace System.Windows.Controls
{
	public enum Orientation
	{
		Vertical,
		Horizontal,
	}
}
