// Stand-in for the phone platform: System.Windows.Media.Geometry (kept, never drawn).
namespace System.Windows.Media
{
	public abstract class Geometry : DependencyObject
	{
		public virtual Rect Bounds
		{
			get { return Rect.Empty; }
		}
	}
}
