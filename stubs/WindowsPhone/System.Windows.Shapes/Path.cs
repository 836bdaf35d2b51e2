// Stand-in for the phone platform: System.Windows.Shapes.Path.
using System.Windows.Media;

namespace System.Windows.Shapes
{
	public sealed class Path : Shape
	{
		public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(Path), new PropertyMetadata(null));

		public Geometry Data
		{
			get { return (Geometry)GetValue(DataProperty); }
			set { SetValue(DataProperty, value); }
		}
	}
}
