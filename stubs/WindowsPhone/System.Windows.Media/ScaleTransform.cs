// Stand-in for the phone platform: System.Windows.Media.ScaleTransform.
namespace System.Windows.Media
{
	public sealed class ScaleTransform : Transform
	{
		public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
		public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
		public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(ScaleTransform), new PropertyMetadata(0.0));
		public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(ScaleTransform), new PropertyMetadata(0.0));

		public double ScaleX
		{
			get { return (double)GetValue(ScaleXProperty); }
			set { SetValue(ScaleXProperty, value); }
		}

		public double ScaleY
		{
			get { return (double)GetValue(ScaleYProperty); }
			set { SetValue(ScaleYProperty, value); }
		}

		public double CenterX
		{
			get { return (double)GetValue(CenterXProperty); }
			set { SetValue(CenterXProperty, value); }
		}

		public double CenterY
		{
			get { return (double)GetValue(CenterYProperty); }
			set { SetValue(CenterYProperty, value); }
		}

		internal override Matrix Value
		{
			get { return Matrix.CreateScale(ScaleX, ScaleY, CenterX, CenterY); }
		}
	}
}
