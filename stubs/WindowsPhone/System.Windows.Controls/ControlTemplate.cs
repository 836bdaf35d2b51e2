// Stand-in for the phone platform: System.Windows.Controls.ControlTemplate, the elements a control is built from.
namespace System.Windows.Controls
{
	public sealed class ControlTemplate : FrameworkTemplate
	{
		public Type TargetType { get; set; }
	}
}
