// Stand-in for the phone platform: System.Windows.Shapes.Ellipse.
namespace System.Windows.Shapes
{
	public sealed class Ellipse : Shape
	{
	}
}
