// Stand-in for the phone platform: System.Windows.Media.CompositeTransform (scale, rotate, translate; no skew).
namespace System.Windows.Media
{
	public sealed class CompositeTransform : Transform
	{
		public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
		public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
		public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
		public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
		public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
		public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));
		public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));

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

		public double Rotation
		{
			get { return (double)GetValue(RotationProperty); }
			set { SetValue(RotationProperty, value); }
		}

		public double TranslateX
		{
			get { return (double)GetValue(TranslateXProperty); }
			set { SetValue(TranslateXProperty, value); }
		}

		public double TranslateY
		{
			get { return (double)GetValue(TranslateYProperty); }
			set { SetValue(TranslateYProperty, value); }
		}

		internal override Matrix Value
		{
			get
			{
				Matrix scale = Matrix.CreateScale(ScaleX, ScaleY, CenterX, CenterY);
				Matrix rotate = Matrix.CreateRotation(Rotation, CenterX, CenterY);
				return Matrix.Multiply(Matrix.Multiply(scale, rotate), Matrix.CreateTranslation(TranslateX, TranslateY));
			}
		}
	}
}
