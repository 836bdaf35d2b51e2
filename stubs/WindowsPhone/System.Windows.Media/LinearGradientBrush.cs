// Stand-in for the phone platform: System.Windows.Media.LinearGradientBrush (kept, never painted).
namespace System.Windows.Media
{
	public sealed class LinearGradientBrush : GradientBrush
	{
		public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register("StartPoint", typeof(Point), typeof(LinearGradientBrush), new PropertyMetadata(new Point(0, 0)));
		public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register("EndPoint", typeof(Point), typeof(LinearGradientBrush), new PropertyMetadata(new Point(1, 1)));

		/// <summary>
		/// Where the gradient starts, as a fraction of the painted area.
		/// </summary>
		public Point StartPoint
		{
			get { return (Point)GetValue(StartPointProperty); }
			set { SetValue(StartPointProperty, value); }
		}

		public Point EndPoint
		{
			get { return (Point)GetValue(EndPointProperty); }
			set { SetValue(EndPointProperty, value); }
		}
	}
}
