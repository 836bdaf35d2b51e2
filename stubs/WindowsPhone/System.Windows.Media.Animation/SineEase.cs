// Stand-in for the phone platform: System.Windows.Media.Animation.SineEase (1 - cos(t * pi / 2)).
namespace System.Windows.Media.Animation
{
	public sealed class SineEase : EasingFunctionBase
	{
		protected override double EaseInCore(double normalizedTime)
		{
			return 1.0 - Math.Cos(normalizedTime * Math.PI / 2.0);
		}
	}
}
