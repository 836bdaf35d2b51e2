// Stand-in for the phone platform: System.Windows.Media.Geometry (kept, never drawn); Bounds include its Transform, and a
// clip tells which points it holds.
namespace System.Windows.Media
{
	public abstract class Geometry : DependencyObject
	{
		public static readonly DependencyProperty TransformProperty = DependencyProperty.Register("Transform", typeof(Transform), typeof(Geometry), new PropertyMetadata(null));

		public Transform Transform
		{
			get { return (Transform)GetValue(TransformProperty); }
			set { SetValue(TransformProperty, value); }
		}

		/// <summary>
		/// The box around the geometry after its Transform.
		/// </summary>
		public Rect Bounds
		{
			get
			{
				Rect bounds = LocalBounds;
				Transform transform = Transform;
				return transform == null || bounds.IsEmpty ? bounds : transform.TransformBounds(bounds);
			}
		}

		/// <summary>
		/// The box around the geometry before its Transform.
		/// </summary>
		internal abstract Rect LocalBounds { get; }

		/// <summary>
		/// Whether the point, before the Transform, is inside; a geometry that can't tell holds every point.
		/// </summary>
		internal virtual bool LocalContains(Point point)
		{
			return true;
		}
	}
}
