// Stand-in for the phone platform: System.Windows.Media.LinearGradientBrush (kept, never painted).
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Media
{
	[ContentProperty("GradientStops")]
	public sealed class LinearGradientBrush : Brush
	{
		public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register("StartPoint", typeof(Point), typeof(LinearGradientBrush), new PropertyMetadata(new Point(0, 0)));
		public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register("EndPoint", typeof(Point), typeof(LinearGradientBrush), new PropertyMetadata(new Point(1, 1)));

		private readonly List<GradientStop> _gradientStops = new List<GradientStop>();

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

		public List<GradientStop> GradientStops
		{
			get { return _gradientStops; }
		}
	}
}
