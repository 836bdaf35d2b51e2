// Stand-in for the phone platform: System.Windows.Controls.Button, clicked by a press and release on it.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
	public class Button : ButtonBase
	{
	}
}
