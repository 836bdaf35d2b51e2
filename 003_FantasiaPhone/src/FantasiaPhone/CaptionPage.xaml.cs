/*
 * Shows the committed painting on screen, lets the user move and pinch it through a
 * TransformController, flip or turn it, and type a caption, then renders a JPEG and saves it to
 * the phone, posts it to Facebook, or uploads it to an S3 bucket and opens an email. The
 * constructor wires the controller to the XAML transform and imagePainting, and TransformUpdate is
 * the controller's way back into the page. Touch frames reach the controller only between
 * OnNavigatedTo and OnNavigatingFrom. btnSave_Click renders either the bare painting or, when
 * imgFrame has a source, the painting under a frame. Upload results arrive in
 * FileUpload_Completed, which shows the outcome on the UI thread.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Input.Touch;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;
using System.Windows.Navigation;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Info;
using Microsoft.Phone.Tasks;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Utilities;
using Facebook;

namespace FantasiaPhone
{
    public partial class CaptionPage : PhoneApplicationPage
    {
        /// <summary>
        /// 480 x 426 area at the bottom of the screen; only its height is used, to place the
        /// controller's vertical origin.
        /// </summary>
        Rect _frameViewport = new Rect(0, 0, 480, 426);
        /// <summary>
        /// Square in which Fit places the painting at start; 37 + 406 + 37 = 480, so it is centred
        /// across the screen width.
        /// </summary>
        Rect _viewport = new Rect(37, 10, 406, 406);

        /// <summary>
        /// Upper zoom limit handed to the controller.
        /// </summary>
        private const float MaxScale = 20;
        private TransformController _controller;
        private FacebookLoginControl _facebookLogin;

        /// <summary>
        /// Screen-space width and origin of the frame layout; the frame branch of btnSave_Click
        /// divides the frame bitmap's pixel width by the width and subtracts the origins from the
        /// on-screen translation.
        /// </summary>
        private double _frameScreenWidth;
        private double _frameXOrigin, _frameYOrigin;

        // Constructor
        public CaptionPage()
        {
            InitializeComponent();
            // Only the Facebook target shows the login control; LoginComplete removes it again.
            if ( Globals.SaveTo == Globals.SaveLocation.Facebook )
            {
                _facebookLogin = new FacebookLoginControl();
                _facebookLogin.Login = LoginComplete;
                ctlLogin.Content = _facebookLogin;
                ctlLogin.Visibility = Visibility.Visible;
            }
            panelSaved.Visibility = Visibility.Collapsed;
            if (Globals.SaveTo == Globals.SaveLocation.Facebook)
            {
                btnSave.Content = "Share";
            }
            else
            {
                btnSave.Content = "Save";
            }

            // The commit is requested before CommitSurface is read; btnSave_Click reads the same
            // surface again when rendering.
            Globals.MainImage.CommitIfNeeded();
            SilverlightBitmap bitmap = Globals.MainImage.CommitSurface;

            // A transposed painting starts turned to 270 degrees, and btnSave_Click later reads
            // this rotation from the same transform.
            if (Globals.MustTranspose)
            {
                transform.Rotation = 270;
            }
            else
            {
                transform.Rotation = 0;
            }
            imagePainting.Source = bitmap.Bitmap;

            _controller = new TransformController();
            _controller.Transform = transform;
            _controller.FrameXOrigin = 0;
            // Places the controller's origin at the top of the frame area, whose height ends at the
            // bottom of the screen.
            _controller.FrameYOrigin = (float)(Globals.SCREEN_HEIGHT - _frameViewport.Height);

            // Rotation and pinch callbacks do nothing here; only Update reaches the page.
            _controller.RotateTo0 = NoOp;
            _controller.RotateTo90 = NoOp;

            _controller.MaxScale = MaxScale;
            _controller.Update = TransformUpdate;
            _controller.PinchStart = NoOp;
            _controller.PinchComplete = NoOp;

            _controller.BitmapOrigWidth = bitmap.Width;
            _controller.BitmapOrigHeight = bitmap.Height;

            // Keeps both dimensions at least 1, so a 0 x 0 surface reaches the controller as 1 x
            // 1.
            if (_controller.BitmapOrigWidth <= 0)
            {
                _controller.BitmapOrigWidth = 1;
            }

            if (_controller.BitmapOrigHeight <= 0)
            {
                _controller.BitmapOrigHeight = 1;
            }


            _controller.Fit(_viewport, false);

        }

        /// <summary>
        /// Set as the login control's Login callback. It releases the control, drops the delegate
        /// and clears the field, so OnNavigatingFrom does not release it a second time and a
        /// repeated call only hides the host again.
        /// </summary>
        public void LoginComplete()
        {
            if (_facebookLogin != null)
            {
                _facebookLogin.ReleaseResources();
                _facebookLogin.Login = null;
                _facebookLogin = null;
            }
            ctlLogin.Content = null;
            ctlLogin.Visibility = Visibility.Collapsed;
        }


        private void NoOp()
        {

        }

        /// <summary>
        /// Controller callback: zoom reaches the page only as a new element width and height, while
        /// the angle goes into the shared transform that btnSave_Click reads.
        /// </summary>
        private void TransformUpdate(double newWidth, double newHeight, double newAngle, float newScale)
        {
            imagePainting.Width = newWidth;
            imagePainting.Height = newHeight;
            transform.Rotation = newAngle;
        }

        /// <summary>
        /// On a fast app switch it returns before the base call and before subscribing, so the
        /// handler is not added twice.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            //if we're returning from tombstoning then don't do anything at all
            if (Globals.GetIsFastAppSwitchingAndReset())
                return;

            base.OnNavigatedTo(e);

            // Turns on the pinch gestures that the controller processes on each touch frame.
            TouchPanel.EnabledGestures = GestureType.Pinch | GestureType.PinchComplete;

            // enable processing of touch gestures
            Touch.FrameReported += new TouchFrameEventHandler(Touch_FrameReported);
        }

        /// <summary>
        /// Mirrors OnNavigatedTo; removing a new delegate instance still unsubscribes, because
        /// delegates compare equal by target and method.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (Globals.IsFastAppSwitchingUri(e.Uri))
                return;

            base.OnNavigatingFrom(e);
            TouchPanel.EnabledGestures = GestureType.None;

            // disable processing of touch gestures
            Touch.FrameReported -= new TouchFrameEventHandler(Touch_FrameReported);

            //hide the spinner
            progressBar.Visibility = Visibility.Collapsed;
            progressBar.IsLoading = false;

            if (_facebookLogin != null)
                _facebookLogin.ReleaseResources();
        }

        /// <summary>
        /// Goes back when there is history, otherwise navigates to the main page URI.
        /// </summary>
        private void NavigateToMainPage()
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                Globals.NavigateSafe(NavigationService, Globals.MainPageUri);
            }
        }

        /// <summary>
        /// Each reported touch frame lets the controller read the pending gestures.
        /// </summary>
        private void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            _controller.ProcessTouchGestures();
        }

        /// <summary>
        /// Upload callback. It may arrive off the UI thread, so all control changes go through
        /// BeginInvoke. An error message takes precedence, then the Email text, otherwise the
        /// shared text; the progress bar is hidden and the OK button shown in every case.
        /// </summary>
        private void FileUpload_Completed(WebWorkItem item)
        {
            Dispatcher.BeginInvoke(
                delegate
                {
                    if (item.Error != null)
                    {
                        textSaved.Text = "Error sharing painting.\nPlease try again later";
                    }
                    else if (Globals.SaveTo == Globals.SaveLocation.Email)
                    {
                        textSaved.Text = "Your painting is emailed";
                    }
                    else
                    {
                        textSaved.Text = "Your painting is shared";
                    }
                    progressBar.Visibility = Visibility.Collapsed;
                    progressBar.IsLoading = false;
                    btnOK.Visibility = Visibility.Visible;
                    panelSaved.Visibility = Visibility.Visible;
                    // The mail links to the uploaded picture, so it is opened only when the upload
                    // succeeded.
                    if ( Globals.SaveTo == Globals.SaveLocation.Email && item.Error == null )
                    {
                        EmailComposeTask task = new EmailComposeTask();
                        task.Subject = "Check out this pic";
                        // The mail body is the work item's user data as text.
                        task.Body = item.UserData.ToString();
                        task.Show();
                    }
                }
                );
        }

        /// <summary>
        /// Selecting everything on focus lets the first keystroke replace the whole caption.
        /// </summary>
        private void textCaption_GotFocus(object sender, RoutedEventArgs e)
        {
            textCaption.SelectAll();
        }

        /// <summary>
        /// Renders the painting into a new WriteableBitmap, encodes it as JPEG and sends it to the
        /// target chosen in Globals.SaveTo. The rotation is rounded to whole degrees first.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int angle = ImageMath.RobustRound(transform.Rotation);

            //A bug: WriteableBitmap somehow doesn't draw a portion of the right/bottom columns/rows of a transformed image if the width and height are equal. 
            //       The corresponding code is marked with Globals.ApplySquareImageWorkaround which adjusts dimensions by column/(row in case of image transposition)
            WriteableBitmap pic;
            SilverlightBitmap bitmap = Globals.MainImage.CommitSurface;
            Image img = new Image();
            img.Width = bitmap.Width;
            img.Height = bitmap.Height;
            img.Stretch = Stretch.None;
            img.Source = bitmap.Bitmap;


            // Without a frame, the output keeps the painting's own pixel size and snaps the angle
            // to a multiple of 90.
            if (imgFrame.Source == null)
            {
                int angleMod180 = angle % 180;
                int angleMod90 = angle % 90;
                
                // flip x and y dimensions if angle is off to 90 or 270 degrees
                if (angleMod180 >= 45 && angleMod180 < 135)
                {
                    int w = bitmap.Width;
                    if ( Globals.ApplySquareImageWorkaround && w == bitmap.Height && w > 1 )
                       w -= 1;    //reduce the width cuz in case of square image and transposed image rows should be reduced instead of columns

                    // Arguments are (pixel width, pixel height), so the output is as wide as the
                    // painting is high; a 400 x 400 painting with the workaround gives a 400 x 399
                    // bitmap.
                    pic = new WriteableBitmap(bitmap.Height, w);

                    if (angleMod90 >= 45)
                    {
                        // round up to 180/270 degrees
                        angle = angle + 90 - angleMod90;
                    }
                    else
                    {
                        // round down to 0/180 degrees
                        angle = angle - angleMod90;
                    }

                    // A background-coloured rectangle is drawn first, so any area the painting
                    // leaves uncovered takes the current background colour.
                    pic.Render(new Rectangle() { Width = bitmap.Height, Height = bitmap.Width, Fill = new SolidColorBrush(Globals.CurrentBackgroundColor.Color) }, null);
                    //render the painting transformed so that it rotates around its center point
                    pic.Render(img, new CompositeTransform()
                        {
                            Rotation = angle,
                            ScaleX = transform.ScaleX,
                            ScaleY = transform.ScaleY,
                            TranslateX = (pic.PixelWidth - img.Width) / 2,
                            TranslateY = (pic.PixelHeight - img.Height) / 2,
                            CenterX = img.Width / 2,
                            CenterY = img.Height / 2
                        }
                    );
                }
                else  //The image doesn't have to be transformed, it's only rotated
                {
                    int w = bitmap.Width;
                    if (Globals.ApplySquareImageWorkaround && w == bitmap.Height && w > 1 )
                        w -= 1;   //reduce the width in case of a square image

                    // Angles here end up at 0 or 180 (for example, 140 has angleMod90 50 and
                    // becomes 180), so the output keeps the painting's size and needs no
                    // translation.
                    pic = new WriteableBitmap(w, bitmap.Height);

                    if (angleMod90 >= 45)
                    {
                        // round up to 180/270 degrees
                        angle = angle + 90 - angleMod90;
                    }
                    else
                    {
                        // round down to 0/180 degrees
                        angle = angle - angleMod90;
                    }
                    pic.Render(new Rectangle() { Width = bitmap.Width, Height = bitmap.Height, Fill = new SolidColorBrush(Globals.CurrentBackgroundColor.Color) }, null);
                    //render the painting transformed so that it rotates around its center point
                    pic.Render(img, new CompositeTransform()
                        {
                            Rotation = angle,
                            ScaleX = transform.ScaleX,
                            ScaleY = transform.ScaleY,
                            CenterX = img.Width / 2,
                            CenterY = img.Height / 2
                        }
                    );
                }
                // Rendered content only appears in the pixel buffer after Invalidate.
                pic.Invalidate();
                // Clears the temporary element's source once both renders are done.
                img.Source = null;
                img = null;
            }
            else
            {
                //FRAME CASE
                //in this case the image should be transformed to fit the frame bitmap. the frame image sometimes doesn't fit the frame AREA, but this can be handled via frame image editing
                WriteableBitmap frameBitmap = (WriteableBitmap)imgFrame.Source;

                Image imgFrameElement = new Image();
                imgFrameElement.Width = frameBitmap.PixelWidth;
                imgFrameElement.Height = frameBitmap.PixelHeight;
                imgFrameElement.Stretch = Stretch.None;
                imgFrameElement.Source = frameBitmap;


                int w = frameBitmap.PixelWidth;
                
                //again, the Globals.ApplySquareImageWorkaround is applied here as elsewhere in the program
                if (Globals.ApplySquareImageWorkaround && w == frameBitmap.PixelHeight && w > 1)
                    w -= 1;
                
                pic = new WriteableBitmap(w, frameBitmap.PixelHeight);
                // Example: a frame bitmap 960 pixels wide shown 480 wide gives 2, so a painting
                // 300 wide on screen is drawn 600 pixels wide.
                double zoomRatio = frameBitmap.PixelWidth / _frameScreenWidth; //this is a ratio for zoom between the bitmap (full frame native dimensions) and the frame layout (viewport) dimensions
                
                //image transform calculation
                img.Width = imagePainting.Width * zoomRatio;
                // Stretch.Fill makes the painting fill the scaled element size instead of its
                // native pixel size.
                img.Height = imagePainting.Height * zoomRatio;
                img.Stretch = Stretch.Fill;
                // Subtracting the frame origin gives the painting's position relative to the
                // frame, and the zoom ratio converts it to frame-bitmap pixels.
                pic.Render(img, new CompositeTransform()
                {
                    TranslateX = (transform.TranslateX - _frameXOrigin) * zoomRatio,
                    TranslateY = (transform.TranslateY - _frameYOrigin) * zoomRatio,


                    Rotation = angle,
                    CenterX = img.Width / 2,
                    CenterY = img.Height / 2
                }
                );
                img.Source = null;
                img = null;
                // The frame is drawn after the painting, so it covers it.
                pic.Render(imgFrameElement, null);
                imgFrameElement.Source = null;
                imgFrameElement = null;
                pic.Invalidate();
            }


            using (MemoryStream stream = new MemoryStream())
            {
                // Phone saves use one JPEG quality; both online targets use the sharing quality.
                int quality = Globals.SaveToPhoneJpegQuality;

                if (Globals.SaveTo != Globals.SaveLocation.Phone)
                {
                    quality = Globals.ShareOnlineJpegQuality;

                }

                pic.SaveJpeg(stream, pic.PixelWidth, pic.PixelHeight, 0, quality);
                // The stream is rewound so that the media library reads the JPEG from its start.
                // The uploads use ToArray instead, which ignores the position. (GetBuffer would also
                // upload the stream's unused capacity after the JPEG.)
                stream.Seek(0, SeekOrigin.Begin);

                String caption = textCaption.Text;
                // Null or empty captions fall back to a fixed title.
                if (String.IsNullOrEmpty(caption))
                {
                    caption = "Fantasia Painting";
                }

                switch (Globals.SaveTo)
                {
                    case Globals.SaveLocation.Email:
                        {
                            // The shown size is in whole KB, using integer division.
                            textSaved.Text = "Copying to your\nFantasia online account...\nImage size " + stream.Length / 1024 + " KB";
                            progressBar.Visibility = Visibility.Visible;
                            progressBar.IsLoading = true;
                            btnOK.Visibility = Visibility.Collapsed;
                            panelSaved.Visibility = Visibility.Visible;

                            object objOwnerId = UserExtendedProperties.GetValue("ANID");
                            string filename;
                            if (objOwnerId != null)
                            {
                                // With an ANID value, the 32 characters after its first two prefix
                                // the file name; otherwise the name is only a GUID. The "N" format
                                // writes the GUID as 32 hex digits without hyphens.
                                string ownerId = objOwnerId.ToString().Substring(2, 32);
                                filename = ownerId + "_" + Guid.NewGuid().ToString("N") + ".jpg";
                            }
                            else
                            {
                                filename = Guid.NewGuid().ToString("N") + ".jpg";
                            }
                            
                            // The last array holds form fields as name/value pairs: a public-read
                            // ACL, a 201 success status and the key, which equals the file name.
                            // Completion is reported to FileUpload_Completed.
                            Facebook.Api.QueueFileUploadAmazonS3(Facebook.Api.AmazonS3BucketUri, Facebook.Constants.Mime.Jpeg, stream.ToArray(), string.Format("{0}/{1}", Facebook.Api.AmazonS3BucketUri.OriginalString, filename),
                                new WebWorkItem.CompletedHandler(FileUpload_Completed),
                                 new string[] { "acl", "public-read", "success_action_status", "201", "key", filename });


                        }
                        break;

                    case Globals.SaveLocation.Facebook:

                        textSaved.Text = "Sharing on Facebook...\nImage size " + stream.Length / 1024 + " KB";
                        progressBar.Visibility = Visibility.Visible;
                        progressBar.IsLoading = true;
                        btnOK.Visibility = Visibility.Collapsed;
                        panelSaved.Visibility = Visibility.Visible;
                        // The caption goes out as the "message" field together with the access
                        // token.
                        Facebook.Api.QueueFileUpload(Facebook.Api.PostPhotoUri, Globals.AccessToken, Facebook.Constants.Mime.Jpeg, stream.ToArray(), new WebWorkItem.CompletedHandler(FileUpload_Completed),
                            new string[] { "message", caption });
                        break;
                    case Globals.SaveLocation.Phone:
                        try
                        {
                            using (MediaLibrary library = new MediaLibrary())
                            {
                                // SavePicture reads the stream from its current position, which
                                // the Seek above has reset.
                                library.SavePicture(caption, stream);
                            }
                            textSaved.Text = "Your painting has been saved";
                            panelSaved.Visibility = Visibility.Visible;
                        }
                        catch (InvalidOperationException)
                        {
                            MessageBox.Show("The Zune software is running preventing the picture from being saved. Please close Zune or disconnect the phone and try again.", "Information", MessageBoxButton.OK);
                        }
                        break;
                    default:
                        // Any other SaveTo value stops the save with an exception.
                        throw new ArgumentException("Unknown save location: " + Globals.SaveTo);
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            NavigateToMainPage();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            NavigateToMainPage();
        }

        private void btnFlipH_Click(object sender, RoutedEventArgs e)
        {
            // Negating the scale mirrors the painting; the unframed save copies ScaleX and ScaleY,
            // so flips appear in the output.
            transform.ScaleX = -transform.ScaleX;
        }

        private void btnFlipV_Click(object sender, RoutedEventArgs e)
        {
            transform.ScaleY = -transform.ScaleY;
        }

        /// <summary>
        /// An off-axis angle is only snapped to the nearest multiple of 90 (100 becomes 90). An
        /// aligned angle turns 90 degrees back, wrapping below 0: 0 becomes 270, then 180.
        /// </summary>
        private void btnRotate_Click(object sender, RoutedEventArgs e)
        {
            int angle = ImageMath.RobustRound(transform.Rotation);
            if ((angle % 90) != 0)
            {
                int angleMod90 = angle % 90;
                if (angleMod90 >= 45)
                {
                    // round up to 180/270 degrees
                    angle = angle + 90 - angleMod90;
                }
                else
                {
                    // round down to 0/180 degrees
                    angle = angle - angleMod90;
                }
            }
            else
            {
                angle = angle - 90;
                if (angle < 0)
                {
                    angle = angle + 360;
                }
            }

            transform.Rotation = angle;
        }

        private void topRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Positions are relative to topRect, and MouseDown and MouseUp also receive the
            // element itself.
            _controller.MouseDown(topRect, e.GetPosition(topRect));
        }

        private void topRect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _controller.MouseUp(topRect);
        }

        private void topRect_MouseMove(object sender, MouseEventArgs e)
        {
            _controller.MouseMove(e.GetPosition(topRect));
        }
    }
}
