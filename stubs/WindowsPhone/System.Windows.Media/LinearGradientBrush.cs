// Stand-in for the phone platform: System.Windows.Media.LinearGradientBrush (kept, never painted).
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Media
{
	[ContentProperty("GradientStops")]
	public sealed class LinearGradientBrush : Brush
	{
		private readonly List<GradientStop> _gradientStops = new List<GradientStop>();

		public List<GradientStop> GradientStops
		{
			get { return _gradientStops; }
		}
	}
}
