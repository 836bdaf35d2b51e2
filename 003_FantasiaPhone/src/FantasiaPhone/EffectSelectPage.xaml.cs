/*
 * Shows a set of effect and tool buttons and, on a tap, sends the user to the matching editing
 * page. The constructor only installs a placeholder rectangle that slides in, and
 * InitializeComponent waits until the first Loaded event. Button images in panel1 are filled in
 * two stages: LoadTopImages loads the leading images whose tag starts with '*' at once, and a
 * CompositionTarget.Rendering handler loads the remaining untagged-prefix images, at most eight
 * per frame, until a full pass completes. The navigation overrides unhook that handler, pass
 * images to Globals for release, and restart loading when the page is shown again. UpdateIconSize
 * resizes buttons in both panels for the three icon sizes that btnIconSize_Click cycles through.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;

namespace FantasiaPhone
{
    public partial class EffectSelectPage : PhoneApplicationPage
    {
        /// <summary>
        /// Icon size index: 0, 1 and 2 map to 100, 133 and 200 pixel buttons in UpdateIconSize. It
        /// starts at 2, so the first UpdateIconSize(2) call returns early and leaves the sizes set
        /// in markup.
        /// </summary>
        private int _currIconSize = 2;

        List<Image> _images = new List<Image>();

        /// <summary>
        /// The constructor does not call InitializeComponent. The page shows a chrome-colored
        /// rectangle at first, and the real markup is loaded later in EffectSelectPage_Loaded.
        /// </summary>
        public EffectSelectPage()
        {
            var rect = new Rectangle
            {
                Fill = Application.Current.Resources["PhoneChromeBrush"] as Brush
            };

            // The rectangle slides in horizontally through this transform's X, not through its
            // layout position.
            var translateTransform = new TranslateTransform();
            rect.RenderTransform = translateTransform;
            Content = rect;

            var storyboard = new Storyboard();
            // Starts the rectangle one screen width to the right and eases it to 0 over 0.4 s.
            // Most of the motion happens early because of EaseOut.
            var animation = new DoubleAnimation
            {
                From = Globals.SCREEN_WIDTH,
                To = 0,
                Duration = TimeSpan.FromSeconds(0.4),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
            };

            // The animation targets the transform object directly, so it needs no element name or
            // namescope.
            Storyboard.SetTarget(animation, translateTransform);
            Storyboard.SetTargetProperty(animation, new PropertyPath("X"));
            storyboard.Children.Add(animation);
            storyboard.Begin();

            // Markup loading is deferred to this handler, so it runs after the page is first in
            // the visual tree.
            Loaded += EffectSelectPage_Loaded;
        }

        /// <summary>
        /// True while CompositionTarget_Rendering is subscribed. Every subscribe and unsubscribe
        /// goes through this flag, which prevents a double hook or a double unhook.
        /// </summary>
        bool _hookedUpRendering;
        /// <summary>
        /// Set once panel1 has raised Loaded. OnNavigatedTo will not restart image loading before
        /// that.
        /// </summary>
        bool _panel1Loaded;
        /// <summary>
        /// Set when a Rendering pass has loaded every remaining image. OnNavigatedFrom clears it so
        /// the next visit loads again.
        /// </summary>
        bool _doneAddingEffects;

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // During a fast app switch the page keeps its state: the render hook, the tilt setting
            // and the base call are all skipped.
            if (Globals.IsFastAppSwitchingUri(e.Uri))
            {
                return;
            }

            // Stops per-frame image loading while the page is leaving. OnNavigatedTo hooks it
            // again if loading had not finished.
            if (_hookedUpRendering)
            {
                _hookedUpRendering = false;
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
            }

            // Tilt is turned off on the outer panel while leaving. OnNavigatedTo turns it back on.
            TiltEffect.SetIsTiltEnabled(panel, false);

            base.OnNavigatingFrom(e);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // This matches OnNavigatingFrom: for a fast app switch, nothing is released and the
            // base call is skipped.
            if (Globals.IsFastAppSwitchingUri(e.Uri))
            {
                return;
            }

            base.OnNavigatedFrom(e);

            // A Back navigation means this page is being popped, so its images can be dropped for
            // good. Any other mode means the page stays on the back stack and may return.
            bool done = (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back);
            if (done)
            {
                // Globals.ReleaseImages runs before the image sources below are cleared.
                Globals.ReleaseImages();
            }

            // Only images with a non-null Tag are handled. Every button in panel1 is assumed to
            // hold a Panel whose first child is an Image; any other content makes the cast throw.
            foreach (UIElement child in panel1.Children)
            {
                var but = child as Button;
                if (but != null)
                {
                    var image = (Image)((Panel)but.Content).Children[0];
                    if (image.Tag != null)
                    {
                        if (done)
                        {
                            // The page is going away, so each image's source is cleared directly.
                            image.Source = null;
                        }
                        else
                        {
                            // The page may come back. The image is recorded in
                            // Globals.ImagesToRelease with false rather than cleared.
                            // LoadTopImages and CompositionTarget_Rendering call
                            // RemoveImageReference on each image they visit.
                            Globals.ImagesToRelease[image] = false;
                        }
                    }
                }
            }
            // Forces OnNavigatedTo to run the load sequence again on return, because sources may
            // have been cleared or handed off.
            _doneAddingEffects = false;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Returning from a fast app switch, the page is still intact. The Globals flag is
            // reset here and nothing is reloaded.
            if (Globals.GetIsFastAppSwitchingAndReset())
            {
                return;
            }

            // On the first visit _contentLoaded is still false, because InitializeComponent has
            // not run yet. In that case EffectSelectPage_Loaded does this work instead.
            if (_contentLoaded)
            {
                TiltEffect.SetIsTiltEnabled(panel, true);

                // Loading restarts only on a return visit: panel1 must already have loaded, the
                // render hook must be off, and the previous pass must have been reset in
                // OnNavigatedFrom.
                if (_panel1Loaded && !_hookedUpRendering && !_doneAddingEffects)
                {
                    LoadTopImages();

                    _hookedUpRendering = true;
                    CompositionTarget.Rendering += CompositionTarget_Rendering;
                }
            }

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Loads images synchronously from the top of panel1, for the leading run of images whose
        /// Tag starts with '*'. Images that already have a source are skipped and do not stop the
        /// walk. The first sourceless image without the '*' ends the walk, and
        /// CompositionTarget_Rendering loads the rest later.
        /// </summary>
        void LoadTopImages()
        {
            foreach (UIElement child in panel1.Children)
            {
                var but = child as Button;
                if (but != null)
                {
                    var image = (Image)((Panel)but.Content).Children[0];

                    // Each image visited, loaded or not, is removed from the Globals release
                    // bookkeeping, because the page is using it again.
                    Globals.RemoveImageReference(image);

                    if (image.Source == null)
                    {
                        var path = (string)image.Tag;
                        // The leading '*' marks an image to load right away. Without it, the image
                        // is left for the per-frame loader.
                        if (path[0] != '*')
                        {
                            // we'll request the top items delay-loaded to improve perceived page-nav performance
                            break;
                        }

                        // Strips the '*' marker before loading: a tag of "*a.png" gives
                        // Substring(1, 5), which is "a.png".
                        image.Source = ImageCache.GetNoCache(path.Substring(1, path.Length - 1));
                    }
                }
            }
        }

        /// <summary>
        /// Runs once: the handler removes itself, and _contentLoaded keeps a later Loaded event
        /// from repeating InitializeComponent.
        /// </summary>
        private void EffectSelectPage_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= EffectSelectPage_Loaded;

            if (!_contentLoaded)
            {
                // Drops the placeholder rectangle before InitializeComponent loads the page's
                // markup.
                Content = null;
                InitializeComponent();

                // The '*' images are loaded before the first layout of the real content.
                LoadTopImages();

                TiltEffect.SetIsTiltEnabled(panel, true);
                UpdateIconSize(Globals.IconSize);

                // Background loading starts only after panel1 itself has loaded.
                panel1.Loaded += panel1_Loaded;
            }
        }

        /// <summary>
        /// Runs once: it marks panel1 as ready and starts the per-frame loader for the images
        /// LoadTopImages left.
        /// </summary>
        void panel1_Loaded(object sender, RoutedEventArgs e)
        {
            panel1.Loaded -= panel1_Loaded;

            _panel1Loaded = true;

            _hookedUpRendering = true;
            CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        /// <summary>
        /// Called every frame while hooked. Each call walks panel1 from the top and loads up to
        /// eight sourceless images whose Tag lacks the '*' prefix. Images loaded on earlier frames
        /// now have a source, so they are skipped. For example, 20 pending images load as 8, 8 and
        /// then 4 over three frames. The third pass completes, so it releases images and unhooks
        /// itself.
        /// </summary>
        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            int count = 0;
            foreach (UIElement child in panel1.Children)
            {
                var but = child as Button;
                if (but != null)
                {
                    var image = (Image)((Panel)but.Content).Children[0];

                    // As in LoadTopImages, every image still on the page is removed from the
                    // release bookkeeping on every frame.
                    Globals.RemoveImageReference(image);

                    if (image.Source == null)
                    {
                        var path = (string)image.Tag;
                        if (path[0] != '*')
                        {
                            // A tag without the prefix is used whole as the cache path.
                            image.Source = ImageCache.GetNoCache(path);
                            count++;
                            // The cap limits how many images load in a single frame. The next
                            // frame carries on from the first image that still has no source.
                            if (count >= 8)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // This point is reached only when a full pass loads fewer than eight images. Loading
            // is then complete, so leftover images are released and the hook is removed.
            Globals.ReleaseImages();

            _doneAddingEffects = true;

            if (_hookedUpRendering)
            {
                _hookedUpRendering = false;
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
            }
        }

        private void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            Globals.FeedbackVoteOnFeatures();
        }

        /// <summary>
        /// Each effect handler follows this pattern: it records the effect in
        /// Globals.SelectedEffect, then navigates to the shared effect page. That page reads the
        /// selection from there.
        /// </summary>
        private void btnColorize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Colorize;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        /// <summary>
        /// This handler opens its own page and leaves Globals.SelectedEffect as it was.
        /// </summary>
        private void btnMold_Click(object sender, RoutedEventArgs e)
        {
            Globals.NavigateSafe(NavigationService, Globals.MoldPageUri);
        }

        void btnShadow_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Shadow;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void btnColorSelect_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.ColorSelect;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        /// <summary>
        /// This button selects DarkDream. The plain Blur effect is chosen by blur_Click.
        /// </summary>
        private void btnBlur_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.DarkDream;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void btnBrightnessContrast_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.BrightContSatGamma;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        /// <summary>
        /// The miniature button maps to the TiltShift effect.
        /// </summary>
        private void miniature_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.TiltShift;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void sepia_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Sepia;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void recolor_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Recolor;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void watercolor_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Watercolor;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void autoFix_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.AutoFix;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void softLight_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.SoftLight;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void lifelikeColors_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.LifelikeColors;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void blur_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Blur;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void sharpen_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Sharpen;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void gentlePainter_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.GentlePainter;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        void glow_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Glow;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void removeTint_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.RemoveTint;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void fuzz_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Fuzz;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void oldPhoto_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.OldPhoto;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void curl_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Curl;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        /// <summary>
        /// This handler opens the object page and sets no effect.
        /// </summary>
        void text_Click(object sender, RoutedEventArgs e)
        {
            Globals.NavigateSafe(NavigationService, Globals.ObjectPageUri);
        }

        /// <summary>
        /// The ink sketch button maps to the PencilSketch effect.
        /// </summary>
        private void inkSketch_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.PencilSketch;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void oil_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.OilPortrait;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void simulatedHdr_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.SimulatedHdr;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void lomo_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Lomo;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void mirror_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Mirror;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void redEyesFix_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.RedEyesFix;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void pixelate_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Pixelate;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        /// <summary>
        /// The zoom motion button maps to the ZoomBlur effect.
        /// </summary>
        private void zoomMotion_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.ZoomBlur;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void bloat_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Bloat;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void pinch_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Pinch;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void threshold_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Threshold;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void comic_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Comic;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void negative_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Negative;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void neon_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Neon;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void vintage_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Vintage;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void crossC41_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.CrossC41;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void dramatic_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Dramatic;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void porta_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Porta;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void solarize_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Solarize;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void woven_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Woven;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void vignette_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Vignette;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        /// <summary>
        /// This handler selects VignetteOverlay, separate from the plain Vignette chosen by
        /// vignette_Click.
        /// </summary>
        private void newVignette_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.VignetteOverlay;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void colorSwap_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.ColorSwap;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void gradient_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Gradient;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void gradientLight_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.GradientLight;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void gradientMap_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.GradientMap;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void gradientThreshold_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.GradientThreshold;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void spotlight_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Spotlight;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void overlayLight_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.OverlayLight;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void overlayGrunge_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.OverlayGrunge;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void artistry_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.Artistry;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        /// <summary>
        /// Applies an icon size index to the buttons in both panels. A button's Tag decides its
        /// shape: "1" gives a small square (80 by 80) at sizes 0 and 1, but a wide 400 by 80 bar at
        /// size 2. "2" leaves the button untouched. Anything else, including no Tag, gives a
        /// size-by-size square.
        /// </summary>
        private void UpdateIconSize(int newSize)
        {
            // Returning early when the size has not changed also means the very first call with
            // index 2 changes nothing.
            if (_currIconSize == newSize)
            {
                return;
            }

            _currIconSize = newSize;
            int size;
            switch (_currIconSize)
            {
                case 0:
                    size = 100;
                    break;

                case 1:
                    size = 133;
                    break;

                // Any index outside 0 to 2 falls back to the largest size.
                case 2:
                default:
                    size = 200;
                    break;
            }

            // The outer panel and panel1 get identical rules, so a button sizes the same whichever
            // panel holds it.
            foreach (UIElement child in panel.Children)
            {
                var but = child as Button;
                if (but != null)
                {
                    var tag = but.Tag as string;
                    if (tag == "1")
                    {
                        if (size != 200)
                        {
                            but.Width = 80;
                            but.Height = 80;
                        }
                        else
                        {
                            but.Width = 400;
                            but.Height = 80;
                        }
                    }
                    else if (tag != "2")
                    {
                        // Normal button
                        but.Width = size;
                        but.Height = size;
                    }
                }
            }

            foreach (UIElement child in panel1.Children)
            {
                var but = child as Button;
                if (but != null)
                {
                    var tag = but.Tag as string;
                    if (tag == "1")
                    {
                        if (size != 200)
                        {
                            but.Width = 80;
                            but.Height = 80;
                        }
                        else
                        {
                            but.Width = 400;
                            but.Height = 80;
                        }
                    }
                    else if (tag != "2")
                    {
                        // Normal button
                        but.Width = size;
                        but.Height = size;
                    }
                }
            }

            // These two buttons are sized explicitly after the panel walks, so they end up square
            // at the chosen size whatever their Tag.
            btnSketch.Width = size;
            btnSketch.Height = size;

            btnFuzz.Width = size;
            btnFuzz.Height = size;

            // btnMold and btnText are widened only at the largest size. Smaller sizes do not
            // assign their width here.
            if (_currIconSize == 2)
            {
                // 408 = 400 + 2*4 padding.
                btnMold.Width = 408;
                btnText.Width = 408;
            }
        }

        /// <summary>
        /// Each tap steps the size down and wraps around: 2 goes to 1, 1 goes to 0, and 0 goes to
        /// -1, which is reset to 2. The new value is stored in Globals.IconSize, so other instances
        /// of this page use it the next time they load.
        /// </summary>
        private void btnIconSize_Click(object sender, RoutedEventArgs e)
        {
            Globals.IconSize--;
            if ((Globals.IconSize < 0) || (Globals.IconSize > 2))
            {
                Globals.IconSize = 2;
            }

            UpdateIconSize(Globals.IconSize);
        }

        /// <summary>
        /// The stickers, overlay, copy-paste, collage and crop handlers each open their own page
        /// without touching Globals.SelectedEffect.
        /// </summary>
        void stickers_Click(object sender, RoutedEventArgs e)
        {
            Globals.NavigateSafe(NavigationService, Globals.StickersPageUri);
        }

        void overlay_Click(object sender, RoutedEventArgs e)
        {
            Globals.NavigateSafe(NavigationService, Globals.OverlayPageUri);
        }

        private void copyClone_Click(object sender, RoutedEventArgs e)
        {
            Globals.NavigateSafe(NavigationService, Globals.CopyPastePageUri);
        }

        /// <summary>
        /// The beauty reveal button maps to the BeautyShot effect.
        /// </summary>
        private void beautyReveal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.BeautyShot;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        /// <summary>
        /// The RGB balance button maps to AdjustRGB, and the CIE LAB balance button below maps to
        /// AdjustCieLAB.
        /// </summary>
        private void rgbBalance_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.AdjustRGB;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void gradientArt_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cieLabBalance_Click(object sender, RoutedEventArgs e)
        {
            Globals.SelectedEffect = SelectedEffect.AdjustCieLAB;
            Globals.NavigateSafe(NavigationService, Globals.EffectPageUri);
        }

        private void collage_Click(object sender, RoutedEventArgs e)
        {
            Globals.NavigateSafe(NavigationService, Globals.CollagePageUri);
        }

        private void crop_Click(object sender, RoutedEventArgs e)
        {
            Globals.NavigateSafe(NavigationService, Globals.CropPageUri);
        }


    }
}
