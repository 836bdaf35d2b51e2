// Stand-in for the phone platform: System.Windows.Media.Stretch.
namespace System.Windows.Media
{
	public enum Stretch
	{
		None,
		Fill,
		Uniform,
		UniformToFill,
	}
}
