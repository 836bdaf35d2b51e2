// Stand-in for the phone platform: System.Windows.Shapes.Rectangle.
namespace System.Windows.Shapes
{
	public sealed class Rectangle : Shape
	{
	}
}
