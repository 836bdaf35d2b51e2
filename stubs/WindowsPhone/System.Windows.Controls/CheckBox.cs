// Stand-in for the phone platform: System.Windows.Controls.CheckBox, a toggle button (never drawn).
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
	public class CheckBox : ToggleButton
	{
	}
}
