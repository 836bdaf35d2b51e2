// Stand-in for the phone platform: System.Windows.Media.GeneralTransform, something that maps points.
namespace System.Windows.Media
{
	public abstract class GeneralTransform : DependencyObject
	{
		public abstract GeneralTransform Inverse { get; }

		public Point Transform(Point point)
		{
			return TransformPoint(point);
		}

		internal abstract Point TransformPoint(Point point);
	}
}
