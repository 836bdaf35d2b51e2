// Stand-in for the phone platform: System.ComponentModel.DesignerProperties; the program never runs in a designer.
namespace System.ComponentModel
{
	public static class DesignerProperties
	{
		public static bool IsInDesignTool
		{
			get { return false; }
		}
	}
}
