// Stand-in for the phone platform: System.Windows.Media.ImageBrush (kept, never painted).
namespace System.Windows.Media
{
	public sealed class ImageBrush : Brush
	{
		public ImageSource ImageSource { get; set; }
	}
}
