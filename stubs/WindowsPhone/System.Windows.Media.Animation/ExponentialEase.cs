// Stand-in for the phone platform: System.Windows.Media.Animation.ExponentialEase ((e^(k t) - 1) / (e^k - 1)).
namespace System.Windows.Media.Animation
{
	public sealed class ExponentialEase : EasingFunctionBase
	{
		public static readonly DependencyProperty ExponentProperty = DependencyProperty.Register("Exponent", typeof(double), typeof(ExponentialEase), new PropertyMetadata(2.0));

		public double Exponent
		{
			get { return (double)GetValue(ExponentProperty); }
			set { SetValue(ExponentProperty, value); }
		}

		protected override double EaseInCore(double normalizedTime)
		{
			double exponent = Exponent;
			if (exponent == 0)
			{
				return normalizedTime;
			}
			return (Math.Exp(exponent * normalizedTime) - 1.0) / (Math.Exp(exponent) - 1.0);
		}
	}
}
