// Stand-in for the phone platform: System.Windows.Media.Animation.EasingFunctionBase and EasingMode.
namespace System.Windows.Media.Animation
{
	public enum EasingMode
	{
		EaseOut = 0,
		EaseIn = 1,
		EaseInOut = 2,
	}

	public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
	{
		public static readonly DependencyProperty EasingModeProperty = DependencyProperty.Register("EasingMode", typeof(EasingMode), typeof(EasingFunctionBase), new PropertyMetadata(EasingMode.EaseOut));

		public EasingMode EasingMode
		{
			get { return (EasingMode)GetValue(EasingModeProperty); }
			set { SetValue(EasingModeProperty, value); }
		}

		/// <summary>
		/// The eased progress for a normalized time in 0..1: EaseIn is the curve itself, EaseOut its mirror, EaseInOut
		/// the first half of EaseIn followed by the second half of EaseOut.
		/// </summary>
		public double Ease(double normalizedTime)
		{
			switch (EasingMode)
			{
				case EasingMode.EaseIn:
					return EaseInCore(normalizedTime);
				case EasingMode.EaseOut:
					return 1.0 - EaseInCore(1.0 - normalizedTime);
				default:
					return normalizedTime < 0.5
						? EaseInCore(normalizedTime * 2.0) * 0.5
						: (1.0 - EaseInCore((1.0 - normalizedTime) * 2.0)) * 0.5 + 0.5;
			}
		}

		protected abstract double EaseInCore(double normalizedTime);
	}
}
