// Stand-in for the phone platform: System.Windows.Media.Animation.CubicEase (t^3).
namespace System.Windows.Media.Animation
{
	public sealed class CubicEase : EasingFunctionBase
	{
		protected override double EaseInCore(double normalizedTime)
		{
			return normalizedTime * normalizedTime * normalizedTime;
		}
	}
}
