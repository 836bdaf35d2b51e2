// Stand-in for the phone platform: System.Windows.Media.SolidColorBrush.
namespace System.Windows.Media
{
	public sealed class SolidColorBrush : Brush
	{
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(SolidColorBrush), new PropertyMetadata(Colors.Transparent));

		public SolidColorBrush()
		{
		}

		public SolidColorBrush(Color color)
		{
			Color = color;
		}

		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}
	}
}
