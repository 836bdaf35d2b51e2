// Stand-in for the phone platform: System.Windows.Media.GradientBrush, the gradient stops of linear and radial brushes.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Media
{
	[ContentProperty("GradientStops")]
	public abstract class GradientBrush : Brush
	{
		private readonly List<GradientStop> _gradientStops = new List<GradientStop>();

		public List<GradientStop> GradientStops
		{
			get { return _gradientStops; }
		}
	}
}
