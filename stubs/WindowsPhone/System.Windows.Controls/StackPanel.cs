// Stand-in for the phone platform: System.Windows.Controls.StackPanel (no layout: its children are not moved).
namespace System.Windows.Controls
{
	public class StackPanel : Panel
	{
		public Orientation Orientation { get; set; }
	}

	public enum Orientation
	{
		Vertical,
		Horizontal,
	}
}
