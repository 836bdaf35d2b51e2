/*
 * Shows a row of thumbnails previewing how an effect image blends with the original under
 * different masks: fixed 75% and 50% opacity, horizontal, vertical, vignette and border gradients,
 * the last-used mask, and the current mask inverted. Init must run first. It scales the images and
 * the last mask to a thumbnail whose long side is 80 pixels, builds the gradient masks at that
 * size, and binds one preview bitmap to each Image. SetEffectImage refreshes every preview except
 * the reversed one. That preview is rebuilt from _opacityThumbnail by SetOpacityMask and by the
 * mask click handlers. Each click handler hides the tip panel, updates the reversed preview where
 * it applies, then calls its delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging;
using Fantasia.Imaging.Silverlight.Utilities;
using Fantasia.Utilities;
using System.Globalization;

namespace FantasiaPhone
{
    /// <summary>
    /// A user control for performing the change of effect vs orig image.  Includes the reverse effect functionality.
    /// </summary>
    public class ReverseSelectControl : UserControl
    {
        /// <summary>
        /// Receives the fraction parsed from the clicked button's Tag, such as 0.5.
        /// </summary>
        public delegate void UpdateMaskPercentageHandler(float percent);
        public UpdateMaskPercentageHandler ClickUpdateMaskPercentage;
        public NotificationHandler ClickReverse;

        public NotificationHandler ClickHorizontalFade;
        public NotificationHandler ClickVerticalFade;
        public NotificationHandler ClickVignetteFade;

        public NotificationHandler ClickBorderFade;
        public NotificationHandler ClickLastFxFade;
        public NotificationHandler ClickClose;

        /// <summary>
        /// Bound the thumbnail's long side; Init's arithmetic uses MAX_WIDTH in both branches.
        /// </summary>
        const int MAX_WIDTH = 80;
        const int MAX_HEIGHT = 80;
        
        /// <summary>
        /// Effect and original at thumbnail size; _opacityThumbnail holds the current mask at that
        /// size as per-pixel values from 0 to 255, and is never shown directly.
        /// </summary>
        SilverlightBitmap _effectThumbnail;
        SilverlightBitmap _origThumbnail;
        SilverlightBitmap _opacityThumbnail;

        /// <summary>
        /// One preview per option, each bound to its Image in Init and rewritten in place
        /// afterwards.
        /// </summary>
        SilverlightBitmap _bitmap75;
        SilverlightBitmap _bitmap50;
        SilverlightBitmap _bitmapBorder;
        SilverlightBitmap _bitmapReverse;
        SilverlightBitmap _bitmapHoriz;
        SilverlightBitmap _bitmapVert;
        SilverlightBitmap _bitmapVignette;
        SilverlightBitmap _bitmapLast;

        /// <summary>
        /// Masks at thumbnail size, built once in Init; they serve as the previews' masks and as
        /// the source copied when that option is clicked.
        /// </summary>
        int[] _horizGradient;
        int[] _vertGradient;
        int[] _vignetteGradient;
        int[] _borderFade;
        int[] _lastMask;

        /// <summary>
        /// Taken from the effect image and used as the source size for every resize, so the
        /// original, the last mask and later masks must share the effect's dimensions.
        /// </summary>
        int _fullWidth;
        int _fullHeight;

        internal StackPanel root;
        internal Canvas panelTip;
        internal TextBlock textTip;
        internal System.Windows.Controls.Image imgHoriz;
        internal System.Windows.Controls.Image imgVert;
        internal System.Windows.Controls.Image imgVignette;
        internal System.Windows.Controls.Image imgBorder;
        internal System.Windows.Controls.Image imgReverse;
        internal System.Windows.Controls.Image img100;
        internal Border b6;
        internal TextBlock textDefault;
        internal System.Windows.Controls.Image img75;
        internal Border b7;
        internal System.Windows.Controls.Image img50;
        internal Border b8;
        internal System.Windows.Controls.Image img0;
        internal Border b10;
        internal System.Windows.Controls.Image imgLast;
        internal Border b5;

        private bool _contentLoaded;

        public ReverseSelectControl()
        {
            this.InitializeComponent();
        }

        public void StartOperating()
        {
            // Tilt feedback is switched on here and off in StopOperating.
            TiltEffect.SetIsTiltEnabled(this, true);
        }

        public void StopOperating()
        {
            TiltEffect.SetIsTiltEnabled(this, false);
        }

        public void Init(SilverlightBitmap original, SilverlightBitmap effect, byte[] lastMask)
        {
            // Size themselves to MAX_WIDTH and MAX_HEIGHT
            int width = original.Width;
            int height = original.Height;
            // Thumbnail size comes from the original with integer division: 400x300 gives height
            // 300*80/400 = 60 and width 80; 300x400 gives width 60 and height 80; a square falls
            // to the else branch and becomes 80x80.
            if (width > height)
            {
                height = height * MAX_WIDTH / width;
                width = MAX_WIDTH;
            }
            else
            {
                width = width * MAX_WIDTH / height;
                height = MAX_HEIGHT;
            }

            _fullWidth = effect.Width;
            _fullHeight = effect.Height;

            _horizGradient = new int[width * height];
            _vertGradient = new int[width * height];
            _vignetteGradient = new int[width * height];
            _borderFade = new int[width * height];
            DrawingHelper.FillHorizontalGradient(_horizGradient, width, height);
            DrawingHelper.FillVerticalGradient(_vertGradient, width, height);
            DrawingHelper.FillVignetteGradient(_vignetteGradient, width, height);
            DrawingHelper.FillBorderFade(_borderFade, width, height, 10, 10);

            _origThumbnail = new SilverlightBitmap(width, height);
            BitmapHelper.ResizeNearestNeighbour(original.Pixels, _fullWidth, _fullHeight, _origThumbnail.Pixels, width, height);
            _effectThumbnail = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);
            BitmapHelper.ResizeNearestNeighbour(effect.Pixels, _fullWidth, _fullHeight, _effectThumbnail.Pixels, _origThumbnail.Width, _origThumbnail.Height);

            // The byte mask from the last effect is resized into an int array of the same
            // thumbnail size.
            _lastMask = new int[width * height];

            BitmapHelper.ResizeNearestNeighbour(lastMask, _fullWidth, _fullHeight,
                _lastMask, _origThumbnail.Width, _origThumbnail.Height);

            // The 0% and 100% ends show the original and effect thumbnails directly, with no
            // blending.
            img0.Source = _origThumbnail.Bitmap;
            img100.Source = _effectThumbnail.Bitmap;

            _bitmap75 = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);
            img75.Source = _bitmap75.Bitmap;

            _bitmap50 = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);
            img50.Source = _bitmap50.Bitmap;

            _bitmapBorder = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);
            imgBorder.Source = _bitmapBorder.Bitmap;

            _bitmapReverse = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);
            imgReverse.Source = _bitmapReverse.Bitmap;

            _bitmapHoriz = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);
            imgHoriz.Source = _bitmapHoriz.Bitmap;

            _bitmapVert = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);
            imgVert.Source = _bitmapVert.Bitmap;

            _bitmapVignette = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);
            imgVignette.Source = _bitmapVignette.Bitmap;

            _bitmapLast = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);
            imgLast.Source = _bitmapLast.Bitmap;

            // This is working storage only. _bitmapReverse stays unrendered until SetOpacityMask
            // or a mask click fills it.
            _opacityThumbnail = new SilverlightBitmap(_origThumbnail.Width, _origThumbnail.Height);

            UpdateViewExceptReverseMask();
        }

        public void SetEffectImage(SilverlightBitmap effectFullSize)
        {
            // Only the effect thumbnail is replaced. The original thumbnail is kept, and the
            // reversed preview keeps its old blend until a mask is next applied.
            BitmapHelper.ResizeNearestNeighbour(effectFullSize.Pixels, _fullWidth, _fullHeight, _effectThumbnail.Pixels, _origThumbnail.Width, _origThumbnail.Height);
            _effectThumbnail.Bitmap.Invalidate();
            UpdateViewExceptReverseMask();
        }

        public void SetOpacityMask(int[] maskFullSize)
        {
            // The resize writes straight into _opacityThumbnail.Pixels, so
            // ApplyInverseOpacityMask's copy step is skipped for this call.
            BitmapHelper.ResizeNearestNeighbour(maskFullSize, _fullWidth, _fullHeight, _opacityThumbnail.Pixels, _opacityThumbnail.Width, _opacityThumbnail.Height);
            ApplyInverseOpacityMask(_opacityThumbnail.Pixels);
        }

        /// <summary>
        /// Applies the given opacity mask to the imgReverse view.
        /// </summary>
        private void ApplyInverseOpacityMask(int[] opacityMask)
        {
            // Copying makes _opacityThumbnail the record of the last mask applied, so Reverse
            // inverts that copy in place and never changes the gradient arrays passed in here.
            if (opacityMask != _opacityThumbnail.Pixels)
            {
                Array.Copy(opacityMask, _opacityThumbnail.Pixels, _opacityThumbnail.Pixels.Length);
            }

            // Effect and original thumbnails are combined under the mask into _bitmapReverse,
            // which must be invalidated afterwards to redraw.
            GenericHelper.ApplyInverseOpacityMask(opacityMask, _effectThumbnail.Pixels, _origThumbnail.Pixels, _bitmapReverse);
            _bitmapReverse.Bitmap.Invalidate();
        }

        /// <summary>
        /// Calls each of the apply mask and apply opacity functions.
        /// </summary>
        private void UpdateViewExceptReverseMask()
        {
            // 191 and 127 are the 0-255 opacities for the 75% and 50% previews; the same values
            // come from maskPecentage_Click's 0.75 and 0.5 after truncation.
            GenericHelper.ApplyOpacity(191, _effectThumbnail.Pixels, _origThumbnail.Pixels, _bitmap75);
            GenericHelper.ApplyOpacity(127, _effectThumbnail.Pixels, _origThumbnail.Pixels, _bitmap50);
            GenericHelper.ApplyOpacityMask(_borderFade, _effectThumbnail.Pixels, _origThumbnail.Pixels, _bitmapBorder);
            GenericHelper.ApplyOpacityMask(_horizGradient, _effectThumbnail.Pixels, _origThumbnail.Pixels, _bitmapHoriz);
            GenericHelper.ApplyOpacityMask(_vertGradient, _effectThumbnail.Pixels, _origThumbnail.Pixels, _bitmapVert);
            GenericHelper.ApplyOpacityMask(_vignetteGradient, _effectThumbnail.Pixels, _origThumbnail.Pixels, _bitmapVignette);
            GenericHelper.ApplyOpacityMask(_lastMask, _effectThumbnail.Pixels, _origThumbnail.Pixels, _bitmapLast);

            // Each preview is invalidated only after its pixels are written, so its Image redraws
            // with the new blend.
            _bitmapBorder.Bitmap.Invalidate();
            _bitmap50.Bitmap.Invalidate();
            _bitmap75.Bitmap.Invalidate();
            _bitmapHoriz.Bitmap.Invalidate();
            _bitmapVert.Bitmap.Invalidate();
            _bitmapVignette.Bitmap.Invalidate();
            _bitmapLast.Bitmap.Invalidate();
        }

        private void reverse_Click(object sender, RoutedEventArgs e)
        {
            panelTip.Visibility = Visibility.Collapsed;
            int[] pixels = _opacityThumbnail.Pixels;
            int len = pixels.Length;
            // Inverts the stored mask in place, e.g. 255 becomes 0 and 200 becomes 55; a second
            // Reverse restores the original values.
            for (int i = 0; i < len; i++)
                pixels[i] = 255 - pixels[i];

            ApplyInverseOpacityMask(pixels);
            ClickReverse();
        }

        private void maskPecentage_Click(object sender, RoutedEventArgs e)
        {
            panelTip.Visibility = Visibility.Collapsed;
            Button b = sender as Button;
            // Invariant culture keeps a Tag such as "0.75" parsing with a dot on any phone locale.
            // The cast truncates: 0.75*255 = 191.25 gives 191, and 0.5*255 = 127.5 gives 127.
            float percent = float.Parse((string)b.Tag, CultureInfo.InvariantCulture);
            DrawingHelper.Fill(_opacityThumbnail.Pixels, (int)(percent * 255));
            ApplyInverseOpacityMask(_opacityThumbnail.Pixels);
            ClickUpdateMaskPercentage(percent);
        }

        private void horizFade_Click(object sender, RoutedEventArgs e)
        {
            panelTip.Visibility = Visibility.Collapsed;
            // The gradient is copied into _opacityThumbnail, so a following Reverse inverts the
            // copy and the gradient stays intact for the horizontal preview.
            ApplyInverseOpacityMask(_horizGradient);
            ClickHorizontalFade();
        }

        private void vertFade_Click(object sender, RoutedEventArgs e)
        {
            panelTip.Visibility = Visibility.Collapsed;
            ApplyInverseOpacityMask(_vertGradient);
            ClickVerticalFade();
        }

        private void vignette_Click(object sender, RoutedEventArgs e)
        {
            panelTip.Visibility = Visibility.Collapsed;
            ApplyInverseOpacityMask(_vignetteGradient);
            ClickVignetteFade();
        }

        private void lastFx_Click(object sender, RoutedEventArgs e)
        {
            panelTip.Visibility = Visibility.Collapsed;
            // Reuses the thumbnail-sized last mask built in Init; the copy keeps later reversals
            // from altering _lastMask.
            ApplyInverseOpacityMask(_lastMask);
            ClickLastFxFade();
        }

        private void borderFade_Click(object sender, RoutedEventArgs e)
        {
            panelTip.Visibility = Visibility.Collapsed;
            ApplyInverseOpacityMask(_borderFade);
            ClickBorderFade();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            panelTip.Visibility = Visibility.Collapsed;
            // Closing hides the tip without touching any mask.
            ClickClose();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing a thumbnail shows its Tag text as a tip. Releasing it, or any button click,
            // collapses the tip again.
            panelTip.Visibility = Visibility.Visible;
            Grid g = sender as Grid;
            textTip.Text = (string)g.Tag;
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            panelTip.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Loads the XAML once, guarded by _contentLoaded, and caches the named elements that Init
        /// and the handlers write to.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/FantasiaPhone;component/ReverseSelectControl.xaml", System.UriKind.Relative));
            root = (StackPanel)FindName("root");
            panelTip = (Canvas)FindName("panelTip");
            textTip = (TextBlock)FindName("textTip");
            imgHoriz = (System.Windows.Controls.Image)FindName("imgHoriz");
            imgVert = (System.Windows.Controls.Image)FindName("imgVert");
            imgVignette = (System.Windows.Controls.Image)FindName("imgVignette");
            imgBorder = (System.Windows.Controls.Image)FindName("imgBorder");
            imgReverse = (System.Windows.Controls.Image)FindName("imgReverse");
            img100 = (System.Windows.Controls.Image)FindName("img100");
            b6 = (Border)FindName("b6");
            textDefault = (TextBlock)FindName("textDefault");
            img75 = (System.Windows.Controls.Image)FindName("img75");
            b7 = (Border)FindName("b7");
            img50 = (System.Windows.Controls.Image)FindName("img50");
            b8 = (Border)FindName("b8");
            img0 = (System.Windows.Controls.Image)FindName("img0");
            b10 = (Border)FindName("b10");
            imgLast = (System.Windows.Controls.Image)FindName("imgLast");
            b5 = (Border)FindName("b5");
        }
    }
}
