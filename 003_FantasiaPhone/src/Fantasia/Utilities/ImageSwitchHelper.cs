/*
 * Double-buffers two Image controls so a picture stays on screen until its replacement has opened.
 * Load sets the source on the hidden control. When that control raises ImageOpened, the two swap
 * roles: the new one becomes visible and the old one collapses. Openings from either control are
 * then forwarded to the public ImageOpened handler, after any swap.
 */
namespace Fantasia.Utilities
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class ImageSwitchHelper
    {
        private Image _loadedImage;
        private Image _nextImageToLoad;

        public EventHandler<RoutedEventArgs> ImageOpened;

        public ImageSwitchHelper(Image loadedImage, Image nextImageToLoad)
        {
            _loadedImage = loadedImage;
            _loadedImage.ImageOpened += Image_ImageOpened;

            _nextImageToLoad = nextImageToLoad;
            _nextImageToLoad.ImageOpened += Image_ImageOpened;
        }

        private void Image_ImageOpened(object sender, RoutedEventArgs e)
        {
            // Image was loaded
            if (sender == _nextImageToLoad)
            {
                Image temp = _loadedImage;
                _loadedImage = _nextImageToLoad;
                _nextImageToLoad = temp;

                _loadedImage.Visibility = Visibility.Visible;
                _nextImageToLoad.Visibility = Visibility.Collapsed;
            }

            if (ImageOpened != null)
                ImageOpened(sender, e);
        }

        public Visibility Visibility
        {
            set
            {
                // Reaches only the currently shown control; the next swap sets both controls'
                // visibility again.
                _loadedImage.Visibility = value;
            }
        }

        public Image GetCurrentlyDisplayedImage()
        {
            return _loadedImage;
        }

        public void Load(ImageSource source)
        {
            _nextImageToLoad.Source = source;
        }
    }
}
