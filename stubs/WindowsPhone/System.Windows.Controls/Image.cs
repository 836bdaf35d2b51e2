// Stand-in for the phone platform: System.Windows.Controls.Image.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
	public sealed class Image : FrameworkElement
	{
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), new PropertyMetadata(null, OnSourceChanged));

		/// <summary>
		/// Raised through the dispatcher once a decoded picture is set as the source.
		/// </summary>
		public event EventHandler<RoutedEventArgs> ImageOpened;

		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var image = (Image)d;
			var source = e.NewValue as BitmapSource;
			if (source != null && source.PixelWidth > 0)
			{
				image.Dispatcher.BeginInvoke(() => image.ImageOpened?.Invoke(image, new RoutedEventArgs()));
			}
		}
	}
}
