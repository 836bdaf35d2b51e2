/*
 * Shows a decoded image in a fixed viewport so the user can crop it. The user pans, pinches and
 * rotates the image through a TransformController that drives `transform`, and moves or resizes a
 * crop box drawn by an adorner. SetBitmap fits the image to the viewport and sizes the crop box to
 * the fitted image. Each change to the crop box is copied into the two cutout geometries by
 * _adorner_Updated. Crop_RegionSelected can lock the box to a preset aspect ratio. GetImage
 * enlarges the on-screen image for a moment, renders the part under the crop box into a new
 * bitmap, and then restores the size. OnDisplaying must run before a bitmap is shown so that a
 * cache exists, and OnHiding releases the image, the cache and the lazily built crop picker.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Adorners;
using Fantasia;
using Fantasia.Imaging;

namespace FantasiaPhone
{
    public partial class CropDialog : UserControl, IDialog
    {
        const float MultiplierToPhoneScreenSize = 1.6f;

        /// <summary>
        /// Upper zoom limit, handed to the controller in the constructor.
        /// </summary>
        const float MaxScale = 20f;

        /// <summary>
        /// The crop box. GetImage reads its X, Y, Width and Height in display units as the crop
        /// rectangle.
        /// </summary>
        AdornerPhone _adorner = new AdornerPhone();
        /// <summary>
        /// Frame drawn by the adorner. ShowGuidesAndImage toggles its guides, and SetBitmap sets
        /// its OriginalRatio.
        /// </summary>
        Adorners.Frames.CropFramePhone _frame = new Adorners.Frames.CropFramePhone();

        // Rectangle Requirements
        Rect _viewport = new Rect(24, 116, 428, 510); 

        // Modes
        FillMode _fillMode;

        /// <summary>
        /// Created in OnDisplaying and dropped in OnHiding. SetBitmapCacheIfNeeded assigns it to
        /// the image only while the image is no larger than 2048 in either dimension.
        /// </summary>
        BitmapCache _cache;

        /// <summary>
        /// Owns pan, pinch, rotation, Fit and Fill on `transform`, and reports each new displayed
        /// size back through TransformUpdate.
        /// </summary>
        TransformController _controller;

        SolidColorBrush _brushFadeOutBack = new SolidColorBrush(Color.FromArgb(255, 34, 34, 34));

        SolidColorBrush _brushFadeInBack = new SolidColorBrush(Color.FromArgb(160, 34, 34, 34));

        /// <summary>
        /// Last state requested from ShowGuidesAndImage, so that repeated requests for the same
        /// state do nothing.
        /// </summary>
        bool _areGuidesShown;

        /// <summary>
        /// Reused by _adorner_Updated to build the rectangle it applies to both geometries.
        /// </summary>
        Rect _tempRect;

        /// <summary>
        /// Set while the slider is synced after a rotate animation, so that
        /// sliderRotation_ValueChanged returns before writing the rotation back or switching to
        /// Free mode.
        /// </summary>
        bool _isInFitOrFill;

        WriteableBitmap _bitmap;

        DialogResultHandler _resultHandler;

        /// <summary>
        /// Backing field for ctlCrop, null until the picker is first needed and again after
        /// OnHiding. Code that must not create the picker tests this field instead of the property.
        /// </summary>
        CropSelectControl _ctlCropMustInit;

        /// <summary>
        /// Set by PreviewGuidesAndImage and read when the fade-in completes. Any real change of
        /// state in ShowGuidesAndImage clears it.
        /// </summary>
        bool _mustHideGuidesAfterShowCompleted;

        /// <summary>
        /// Whether the rotation panel is open, toggled by appBarDots_MouseLeftButtonDown.
        /// </summary>
        bool _isAppBarExpanded;

        public CropDialog()
        {
            InitializeComponent();

			// The crop box starts at the origin with zero size. The _adorner_Updated call below
			// pushes that empty rectangle into the geometries, so no cutout shows before a bitmap
			// is set.
			_adorner.X = 0;
			_adorner.Y = 0;
            _adorner.Width = 0;
            _adorner.Height = 0;
            _adorner.SetCursor(new NullCursor());
            _adorner.SetAdornerFrame(_frame);
            // Rotation is done on the image through `transform` and the slider, not on the crop
            // box.
            _adorner.CanRotate = false;
            _adorner.Updated += new AdornerBase.UpdatedHandler(_adorner_Updated);
            _adorner.OperationStarted = _adorner_OperationStarted;
            _adorner.OperationCompleted = _adorner_OperationCompleted;
            _adorner_Updated();

            panelDisplay.Children.Add(_adorner);

            // The controller changes `transform` directly and calls back here for the 0 and 90
            // degree animations, for size updates and for the start and end of a pinch.
            _controller = new TransformController();
            _controller.Transform = transform;
            _controller.RotateTo0 = animRotateTo0.Begin;
            _controller.RotateTo90 = animRotateTo90.Begin;
			_controller.MaxScale = MaxScale;
            _controller.Update = TransformUpdate;
            _controller.PinchStart = PinchStart;
            _controller.PinchComplete = PinchComplete;

            sliderRotation.ValueChanged += new SliderPhone.ValueChangedHandler(sliderRotation_ValueChanged);
        }

        /// <summary>
        /// The crop box is frozen during a pinch so that the two fingers move only the image, and
        /// the guides show while it lasts.
        /// </summary>
        void PinchStart()
        {
            _adorner.CanMove = false;
            _adorner.CanSize = false;
            ShowGuidesAndImage(true);
        }

        /// <summary>
        /// Gives move and size back to the crop box and fades the guides out.
        /// </summary>
        void PinchComplete()
        {
            _adorner.CanMove = true;
            _adorner.CanSize = true;
            ShowGuidesAndImage(false);
        }

        void _adorner_OperationStarted()
        {
            ShowGuidesAndImage(true);
        }

        void _adorner_OperationCompleted()
        {
            ShowGuidesAndImage(false);
        }

        /// <summary>
        /// Use this method to show the image and the guides with animation,
        /// and they will be turned off right after the animation is completed.
        /// </summary>
        void PreviewGuidesAndImage()
        {
            // Fades the image in without animating the guides. animFadeIn_Completed then hides
            // everything again.
            ShowGuidesAndImage(true, false);
            // The flag must be set after the call, because ShowGuidesAndImage clears it when the
            // state changes.
            _mustHideGuidesAfterShowCompleted = true;
        }

        void ShowGuidesAndImage(bool doShow)
        {
            ShowGuidesAndImage(doShow, true);
        }

        /// <summary>
        /// Returns early when the state is unchanged, so overlapping triggers such as a mouse down
        /// during an adorner operation don't restart the fades.
        /// </summary>
        void ShowGuidesAndImage(bool doShow, bool animateGuidesIn)
        {
            if (_areGuidesShown == doShow)
            {
                return;
            }

            _mustHideGuidesAfterShowCompleted = false;
            _areGuidesShown = doShow;
            
            if (_areGuidesShown)
            {
                // Remember current opacity
                double opacity = (double)pathBack.GetValue(Path.OpacityProperty);
                // Stores the current animated opacity as the local value. Stopping the running
                // storyboard then leaves the opacity where it was, and the next fade starts from
                // there without a jump.
                pathBack.Opacity = opacity;

                animFadeOut.Stop();
                animFadeIn.Begin();

                if (animateGuidesIn)
                {
                    _frame.ShowGuides(true);
                }
            }
            else
            {
                // Remember opacity
                double opacity = (double)pathBack.GetValue(Path.OpacityProperty);
                pathBack.Opacity = opacity;

                animFadeIn.Stop();
                animFadeOut.Begin();

                // The guides are always hidden on fade-out, even when they were not animated in.
                _frame.ShowGuides(false);
            }
        }

		/// <summary>
		/// Copies the crop box into both geometries and clamps only the left and top edges. For
		/// example, x = -10 with width 50 becomes x = 0 with width 40, and x = -60 with width 50
		/// becomes x = 0 with width 0.
		/// </summary>
		void _adorner_Updated()
		{
            // Get position and dimensions
            double x = _adorner.X;
            double y = _adorner.Y;
            double width = _adorner.Width;
            double height = _adorner.Height;

            // Fix negative values (we don't support negative dimensions)
            if (x < 0)
            {
                width += x;
                if (width < 0)
                {
                    width = 0;
                }
                x = 0;
            }
            if (y < 0)
            {
                height += y;
                if (height < 0)
                {
                    height = 0;
                }
                y = 0;
            }

            // Apply values to the rectangles
            _tempRect.X = x;
            _tempRect.Y = y;
            _tempRect.Width = width;
            _tempRect.Height = height;
            
            geomBack.Rect = _tempRect;
            geom.Rect = _tempRect;
		}

        /// <summary>
        /// Controller callback after each transform change. The cache rule is applied before the
        /// image is resized, and the slider is set to follow the new angle.
        /// </summary>
        void TransformUpdate(double newWidth, double newHeight, double newAngle, float newScale)
        {
            SetBitmapCacheIfNeeded(newWidth, newHeight);
            image.Width = newWidth;
            image.Height = newHeight;
            sliderRotation.Value = newAngle;
        }

        /// <summary>
        /// Rotation by the user from the slider: it applies the angle and leaves Fill mode. Updates
        /// made while _isInFitOrFill is set are ignored.
        /// </summary>
        void sliderRotation_ValueChanged(SliderPhone sender, double newValue)
        {
            if (_isInFitOrFill)
            {
                return;
            }

            transform.Rotation = newValue;            

            _fillMode = FillMode.Free;
        }

        /// <summary>
        /// A null stream clears the image and its cache. Any other stream is decoded through
        /// Globals.DecodeImage and handed to SetBitmap.
        /// </summary>
        public void SetImageSource(System.IO.Stream source)
        {
            if (source == null)
            {
                _bitmap = null;
                
                image.CacheMode = null;
                image.Source = null;
                return;
            }

            _bitmap = Globals.DecodeImage(source);

            SetBitmap(_bitmap);
        }
        
        public void SetBitmap(WriteableBitmap bitmap)
        {
            if (bitmap == null)
            {
                _bitmap = null;

                image.CacheMode = null;
                image.Source = null;
                return;
            }

            _bitmap = bitmap;

            _controller.BitmapOrigWidth = _bitmap.PixelWidth;
            _controller.BitmapOrigHeight = _bitmap.PixelHeight;

            // Dimensions are clamped to at least 1, so that OriginalRatio and the divisions that
            // use these values never divide by zero.
            if (_controller.BitmapOrigWidth <= 0)
            {
                _controller.BitmapOrigWidth = 1;
            }
            if (_controller.BitmapOrigHeight <= 0)
            {
                _controller.BitmapOrigHeight = 1;
            }

            _frame.OriginalRatio = _controller.BitmapOrigWidth / _controller.BitmapOrigHeight;

            // A new bitmap starts unrotated and in Fill mode.
            sliderRotation.Value = 0;

            _fillMode = FillMode.Fill;

            image.Source = _bitmap;   
            // The image is fitted to the viewport, and the crop box is then set to the fitted
            // bounds at zero rotation, so it first covers the whole visible image.
            _controller.Fit(_viewport, false);

            Rect rcBounds = _controller.GetBoundsAtZeroRotation();

            _adorner.X = rcBounds.X;
            _adorner.Y = rcBounds.Y;
            _adorner.Width = rcBounds.Width;
            _adorner.Height = rcBounds.Height;

            _adorner_Updated();
        }

        void SetBitmapCacheIfNeeded(double width, double height)
        {
            // Above 2048 in either dimension the image runs without a cache, and at or below it
            // the shared cache is used. For example, 3000 by 1000 drops the cache and 1200 by 800
            // sets it.
            if (width > 2048 || height > 2048)
            {
                if (image.CacheMode != null)
                {
                    image.CacheMode = null;
                }
            }
            else if (image.CacheMode == null)
            {
                image.CacheMode = _cache;
            }
        }

		public FrameworkElement Element
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Handlers are stored in _resultHandler, which btnOk_Click invokes.
		/// </summary>
		public event DialogResultHandler Result
		{
			add
			{
				_resultHandler += value;
			}
			remove
			{
				_resultHandler -= value;
			}
		}

        public void OnDisplaying()
        {
            // A new cache is made each time the dialog shows, because OnHiding drops the previous
            // one.
            _cache = new BitmapCache();
        }

        public void OnHiding()
        {
            // Reset the display image

            image.CacheMode = null;
            image.Source = null;

            _cache = null;

            _bitmap = null;

            // Detaches the picker and its callback so that the next ctlCrop access builds a new
            // one.
            if (_ctlCropMustInit != null)
            {
                ctlCropHolder.Content = null;
                _ctlCropMustInit.RegionSelected = null;
                _ctlCropMustInit = null;
            }

            // Forces a collection after the image, the bitmap and the cache have been released.
            System.GC.Collect();
        }

        void btnFlipH_Click(object sender, RoutedEventArgs e)
        {
            // Negating the scale mirrors the image about the transform's center, and a second
            // click restores it.
            transform.ScaleX = -transform.ScaleX;
        }

        void btnFlipV_Click(object sender, RoutedEventArgs e)
        {
            transform.ScaleY = -transform.ScaleY;
        }

        /// <summary>
        /// Rotates the image 90 degrees left, wrapping into the 0 to 360 range (0 becomes 270). It
        /// then swaps the crop box's width and height around its center. For example, X=50, Y=80,
        /// 200 by 100 gives an offset of 50 and becomes X=100, Y=30, 100 by 200, with the center
        /// staying at (150, 130).
        /// </summary>
        void btnRotate_Click(object sender, RoutedEventArgs e)
        {
            // Rotate left
            double newRotation = transform.Rotation - 90;
            if(newRotation < 0)
            {
                newRotation += 360;
            }
            sliderRotation.Value = newRotation;

            double offset = (_adorner.Width - _adorner.Height) * 0.5;
            double oldHeight = _adorner.Height;
            double oldWidth = _adorner.Width;

            _adorner.X += offset;
            _adorner.Y -= offset;

            _adorner.Width = oldHeight;
            _adorner.Height = oldWidth;

            _adorner_Updated();
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {            
            if (_resultHandler != null)
            {
                // Reports OK to the subscribers, which can then call GetImage.
                _resultHandler(this, ResultType.OK, true);
            }
        }

        /// <summary>
        /// Renders the cropped area at a chosen resolution. modifier converts display units to
        /// source pixels. For example, a 3000 pixel source shown 400 wide gives modifier 7.5, so a
        /// 200 by 100 crop box targets 1500 by 750 pixels.
        /// </summary>
        public WriteableBitmap GetImage()
        {
            Globals.ImageBottomDistance = 0;
            Globals.MustTranspose = false;

            double quality = Globals.SamplingQuality;
            double scale;

            // Use the width at 0 degrees for accurate scale (unaffected by rotation)
            double width = image.Width;
            if (width < 1)
            {
                width = 1;
            }
            double modifier = _controller.BitmapOrigWidth / width;

            // Calculate the modified pixels that the user is cropping to
            double targetImageWidth = _adorner.Width * modifier;
            double targetImageHeight = _adorner.Height * modifier;

            // Enforce target width to be at least 1
            if (targetImageWidth < 1)
            {
                targetImageWidth = 1;
            }
            if (targetImageHeight < 1)
            {
                targetImageHeight = 1;
            }

            // Calculate the possible sampling size
            if (targetImageWidth > targetImageHeight)
            {
                scale = quality / targetImageWidth;
            }
            else
            {
                scale = quality / targetImageHeight;
            }

            // Check to see if Wallpaper or Facebook is selected
            bool doesSample = true;
            // Tests the field so that no picker is created here. The Phone and Facebook presets
            // force a fixed output width and skip the clamp below, so they can also scale up.
            if (_ctlCropMustInit != null)
            {
                if (_ctlCropMustInit.CropRegion == CropRegion.Phone)
                {
                    scale = Globals.SCREEN_PHYSICAL_WIDTH / targetImageWidth;
                    doesSample = false;
                }
                else if (_ctlCropMustInit.CropRegion == CropRegion.FacebookCover851x315)
                {
                    scale = 851.0 / targetImageWidth;
                    doesSample = false;
                }
            }

            // Just use the regular image if the crop box is smaller than target sampling size
            if (scale > 1 && doesSample == true)
            {
                scale = 1;

                // No modification, use original dimensions
            }
            else
            {
                // Multiply scale to crop dimensions
                targetImageWidth *= scale;
                targetImageHeight *= scale;

                if (targetImageWidth < 1)
                {
                    targetImageWidth = 1;
                }
                if (targetImageHeight < 1)
                {
                    targetImageHeight = 1;
                }
            }

            // Calculate final scale from original image size
            scale *= modifier;

            // The on-screen image is enlarged for the render and divided back by the same scale
            // before the method returns.
            image.Width *= scale;
            image.Height *= scale;

            WriteableBitmap bitmap = new WriteableBitmap((int)Math.Round(targetImageWidth), (int)Math.Round(targetImageHeight));

            int[] pixels = bitmap.Pixels;
            int len = pixels.Length;
            for (int i = 0; i < len; ++i)
            {
                // Fills the bitmap with opaque black, so any area the rotated image doesn't cover
                // comes out black.
                pixels[i] = unchecked((int)0xff000000);
            }
            bitmap.Invalidate();

            // Shifts the image so that the crop box's top-left corner lands at the bitmap's
            // origin, in scaled units, and keeps the user's flips and rotation about the image
            // center.
            bitmap.Render(image, new CompositeTransform()
            {
                TranslateX = (transform.TranslateX - _adorner.X) * scale,
                TranslateY = (transform.TranslateY - _adorner.Y) * scale,
                ScaleX = transform.ScaleX,
                ScaleY = transform.ScaleY,
                Rotation = transform.Rotation,
                CenterX = image.Width / 2,
                CenterY = image.Height / 2
            });
            bitmap.Invalidate();

            // Return from scale
            image.Width /= scale;
            image.Height /= scale;

            return bitmap;
        }

        /// <summary>
        /// Must be polled by the caller. A pending gesture is checked before the controller reads
        /// it, which switches the dialog to Free mode.
        /// </summary>
        public void ProcessTouchGestures()
        {
            if (Microsoft.Xna.Framework.Input.Touch.TouchPanel.IsGestureAvailable)
            {
                _fillMode = FillMode.Free;
            }

            _controller.ProcessTouchGestures();
        }

        void topRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The guides show on any press. Fill mode is left only when the controller accepts the
            // press.
            ShowGuidesAndImage(true);
            if (!_controller.MouseDown(topRect, e.GetPosition(topRect)))
            {
                return;
            }

            _fillMode = FillMode.Free;
        }

        void topRect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowGuidesAndImage(false);
            _controller.MouseUp(topRect);
        }

        void topRect_MouseMove(object sender, MouseEventArgs e)
        {
            _controller.MouseMove(e.GetPosition(topRect));
        }

        void animRotateTo90_Completed(object sender, EventArgs e)
        {
            // Syncs the slider to the final angle while the guard flag is set, so the handler does
            // not write the rotation back or switch to Free mode.
            _isInFitOrFill = true;
            sliderRotation.Value = transform.Rotation;
            _isInFitOrFill = false;
        }

        void animRotateTo0_Completed(object sender, EventArgs e)
        {
            _isInFitOrFill = true;
            sliderRotation.Value = transform.Rotation;
            _isInFitOrFill = false;
        }

        /// <summary>
        /// Returns true when the back key was used to close an open crop picker, and false
        /// otherwise so the caller can handle it.
        /// </summary>
        public bool BackKeyPressed()
        {
            if (_ctlCropMustInit != null && _ctlCropMustInit.Visibility == Visibility.Visible)
            {
                _ctlCropMustInit.Visibility = Visibility.Collapsed;
                chkAspect.IsChecked = false;

                return true;
            }

            return false;
        }

        void btnAspect_Click(object sender, RoutedEventArgs e)
        {
            if (chkAspect.IsChecked == true)
            {
                // Going through the ctlCrop property here creates the picker the first time it is
                // shown.
                this.ctlCrop.Visibility = Visibility.Visible;
            }
            else
            {
                this.ctlCrop.Visibility = Visibility.Collapsed;
            }
        }

        void btnFitFill_Click(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Builds the picker on first access, places it in its holder and wires Crop_RegionSelected
        /// to it.
        /// </summary>
        CropSelectControl ctlCrop
        {
            get
            {
                if (_ctlCropMustInit == null)
                {
                    _ctlCropMustInit = new CropSelectControl();
                    ctlCropHolder.Content = _ctlCropMustInit;
                    _ctlCropMustInit.RegionSelected = Crop_RegionSelected;
                }

                return _ctlCropMustInit;
            }
        }


        /// <summary>
        /// Applies a chosen preset. It locks or unlocks the crop box's aspect ratio, sizes the box
        /// to fit the viewport (80% for Phone and Square), centers it, and fills the image to the
        /// box.
        /// </summary>
        void Crop_RegionSelected()
        {
            PreviewGuidesAndImage();

            ctlCrop.Visibility = Visibility.Collapsed;
            chkAspect.IsChecked = false;

            double w, h;
            float scaleMod = 1;
            switch (ctlCrop.CropRegion)
            {
                case CropRegion.Desktop4by3:
                    w = 4;
                    h = 3;
                    _adorner.LockAspectRatio(w, h);
                    panelFree.Visibility = Visibility.Collapsed;
                    textAspect.Visibility = Visibility.Visible;
                    textAspect.Text = "4:3";
                    break;

                case CropRegion.FacebookCover851x315:
                    w = 851;
                    h = 315;
                    _adorner.LockAspectRatio(w, h);
                    panelFree.Visibility = Visibility.Collapsed;
                    textAspect.Visibility = Visibility.Visible;
                    textAspect.Text = "fb";
                    break;

                case CropRegion.Movie16by9:
                    w = 16;
                    h = 9;
                    _adorner.LockAspectRatio(w, h);
                    panelFree.Visibility = Visibility.Collapsed;
                    textAspect.Visibility = Visibility.Visible;
                    textAspect.Text = "16:9";
                    break;

                case CropRegion.FreeForm:
                    w = _controller.BitmapOrigWidth;
                    h = _controller.BitmapOrigHeight;
                    _adorner.UnlockAspectRatio();
                    panelFree.Visibility = Visibility.Visible;
                    textAspect.Visibility = Visibility.Collapsed;
                    break;

                case CropRegion.Phone:
                    w = Globals.SCREEN_PHYSICAL_WIDTH;
                    h = Globals.SCREEN_PHYSICAL_HEIGHT;
                    scaleMod = 0.8f;
                    _adorner.LockAspectRatio(w, h);
                    panelFree.Visibility = Visibility.Collapsed;
                    textAspect.Visibility = Visibility.Visible;
                    textAspect.Text = "wall";
                    break;

                case CropRegion.Square:
                    w = 100;
                    h = w;
                    scaleMod = 0.8f;
                    _adorner.LockAspectRatio(w, h);
                    panelFree.Visibility = Visibility.Collapsed;
                    textAspect.Visibility = Visibility.Visible;
                    textAspect.Text = "1:1";
                    break;

                default:
                    // An unrecognized region throws an exception before the crop box is changed.
                    throw new ArgumentException("Unknown crop value: " + ctlCrop.CropRegion.ToString());
            }

            // Takes the smaller scale of the two axes. For 16:9 in the 428 by 510 viewport, this
            // is min(26.75, 56.67) = 26.75, which gives 428 by 240.75 at x = 24 and y = 250.625. A
            // square gives 4.28 times 0.8, which is 342.4 on a side, at (66.8, 199.8).
            float useScaleY = (float)(_viewport.Height / h);
            float useScaleX = (float)(_viewport.Width / w);
            if (useScaleX > useScaleY)
            {
                useScaleX = useScaleY;
            }

            useScaleX *= scaleMod;

            w *= useScaleX;
            h *= useScaleX;

            double x = _viewport.X + (_viewport.Width / 2.0 - w / 2.0);
            double y = _viewport.Y + (_viewport.Height / 2.0 - h / 2.0);

            _adorner.X = x;
            _adorner.Y = y;

            _adorner.Width = w;
            _adorner.Height = h;

            _adorner_Updated();

            // Fills the image into the new box, so the box starts covered by the image.
            _controller.Fill(new Rect(_adorner.X, _adorner.Y, _adorner.Width, _adorner.Height), false);

            _fillMode = FillMode.Fill;
        }

		public void OnDisplayed()
		{

		}

        /// <summary>
        /// Toggles the rotation panel. Closing it first fixes the panel's current animated opacity
        /// and offset as local values, then stops animAppear and starts animDisappear. Opening it
        /// makes the panel visible before the appear animation runs.
        /// </summary>
        void appBarDots_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_isAppBarExpanded)
            {
                double opacity = (double)panelRotation.GetValue(Grid.OpacityProperty);
                panelRotation.Opacity = opacity;

                transRotation.Y = (double)transRotation.GetValue(TranslateTransform.YProperty) - 30;

                animAppear.Stop();
                animDisappear.Begin();
                _isAppBarExpanded = false;
            }
            else
            {
                animDisappear.Stop();
                panelRotation.Visibility = Visibility.Visible;
                animAppear.Begin();
                _isAppBarExpanded = true;
            }
        }

        void animDisappear_Completed(object sender, EventArgs e)
        {
            // Collapses the panel only after its fade-out ends, so it stays visible while it
            // fades.
            panelRotation.Visibility = Visibility.Collapsed;
        }

        private void animFadeIn_Completed_1(object sender, EventArgs e)
        {

        }

        void animFadeIn_Completed(object sender, EventArgs e)
        {
            // Completes a preview: the fade-out runs only when PreviewGuidesAndImage requested it
            // and no other change came since.
            if (_mustHideGuidesAfterShowCompleted)
            {
                ShowGuidesAndImage(false);
            }
        }
    }
}
