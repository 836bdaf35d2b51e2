// Stand-in for the phone platform: System.Windows.Media.Animation.IEasingFunction.
namespace System.Windows.Media.Animation
{
	public interface IEasingFunction
	{
		double Ease(double normalizedTime);
	}
}
