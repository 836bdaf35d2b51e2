// Stand-in for the phone platform: System.Windows.Media.Animation.QuadraticEase (t^2).
namespace System.Windows.Media.Animation
{
	public sealed class QuadraticEase : EasingFunctionBase
	{
		protected override double EaseInCore(double normalizedTime)
		{
			return normalizedTime * normalizedTime;
		}
	}
}
