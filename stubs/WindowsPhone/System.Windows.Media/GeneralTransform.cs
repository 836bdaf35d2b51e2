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

		/// <summary>
		/// The box around the transformed corners of <paramref name="rect"/>.
		/// </summary>
		public Rect TransformBounds(Rect rect)
		{
			if (rect.IsEmpty)
			{
				return rect;
			}
			Rect bounds = Rect.Empty;
			foreach (Point corner in new[] { new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top), new Point(rect.Left, rect.Bottom), new Point(rect.Right, rect.Bottom) })
			{
				Point p = TransformPoint(corner);
				bounds.Union(new Rect(p.X, p.Y, 0, 0));
			}
			return bounds;
		}

		internal abstract Point TransformPoint(Point point);
	}
}
