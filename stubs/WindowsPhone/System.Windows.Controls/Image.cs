// Stand-in for the phone platform: System.Windows.Controls.Image.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
	public sealed class Image : FrameworkElement
	{
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), new PropertyMetadata(null, OnSourceChanged));
		public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));

		/// <summary>
		/// Raised through the dispatcher once a decoded picture is set as the source.
		/// </summary>
		public event EventHandler<RoutedEventArgs> ImageOpened;

		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public Stretch Stretch
		{
			get { return (Stretch)GetValue(StretchProperty); }
			set { SetValue(StretchProperty, value); }
		}

		/// <summary>
		/// The picture's pixel size, fitted into the available size as Stretch says (None keeps it).
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (!(Source is BitmapSource source) || source.PixelWidth <= 0 || source.PixelHeight <= 0)
			{
				return new Size();
			}
			double width = source.PixelWidth;
			double height = source.PixelHeight;
			bool limitedX = !double.IsInfinity(availableSize.Width);
			bool limitedY = !double.IsInfinity(availableSize.Height);
			if (Stretch == Stretch.None || (!limitedX && !limitedY))
			{
				return new Size(width, height);
			}
			double scaleX = limitedX ? availableSize.Width / width : double.PositiveInfinity;
			double scaleY = limitedY ? availableSize.Height / height : double.PositiveInfinity;
			switch (Stretch)
			{
				case Stretch.Fill:
					return new Size(limitedX ? availableSize.Width : width * scaleY, limitedY ? availableSize.Height : height * scaleX);
				case Stretch.UniformToFill:
					double fill = limitedX && limitedY ? Math.Max(scaleX, scaleY) : Math.Min(scaleX, scaleY);
					return new Size(limitedX ? availableSize.Width : width * fill, limitedY ? availableSize.Height : height * fill);
				default:
					double uniform = Math.Min(scaleX, scaleY);
					return new Size(width * uniform, height * uniform);
			}
		}

		private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var image = (Image)d;
			var source = e.NewValue as BitmapSource;
			if (source != null && source.PixelWidth > 0)
			{
				// ImageOpened is raised as soon as a BitmapSource with a positive PixelWidth
				// becomes the source, queued on the dispatcher. A source of zero width never
				// raises it, and this stub has no ImageFailed event.
				image.Dispatcher.BeginInvoke(() => image.ImageOpened?.Invoke(image, new RoutedEventArgs()));
			}
		}
	}
}
