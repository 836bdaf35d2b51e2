// Stand-in for the phone platform: System.Windows.Controls.Image.
using System.Windows.Media;

namespace System.Windows.Controls
{
	public sealed class Image : FrameworkElement
	{
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), new PropertyMetadata(null));

		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}
	}
}
