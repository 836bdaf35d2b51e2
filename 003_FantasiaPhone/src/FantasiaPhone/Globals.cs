using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Fantasia;
using Fantasia.Brushes;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Utilities;
using Fantasia.Tools;
using Microsoft.Phone;
using Microsoft.Phone.Info;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace FantasiaPhone
{
    /// <summary>
    /// State shared by the pages, the controls and the imaging core.
    /// </summary>
    public static class Globals
    {
        public const int MAX_BRUSH_SIZE = 200;

        public static float ScaleFactor = 1.0f;

        public static ColorInfo CurrentColor = new ColorInfo(Color.FromArgb(255, 255, 0, 0));

        public static bool NewStrokeEnabled;

        private static FullscreenState _fullscreenState = FullscreenState.MainBarShowing;

        /// <summary>
        /// Whether the main page shows its bar; the page follows through FullscreenStateChanged.
        /// </summary>
        public static FullscreenState FullscreenState
        {
            get { return _fullscreenState; }
            set
            {
                if (_fullscreenState == value)
                    return;

                _fullscreenState = value;
                if (FullscreenStateChanged != null)
                    FullscreenStateChanged();
            }
        }

        public static NotificationHandler FullscreenStateChanged;

        /// <summary>
        /// Set by the main page, which shows the new-stroke button for the current brush.
        /// </summary>
        public static NotificationHandler NewStrokeButtonStateChanged;

        #region Brush settings

        public static BrushSettings BrushSettingsPaint = new BrushSettings();
        public static BrushSettings BrushSettingsHighlight = new BrushSettings();
        public static BrushSettings BrushSettingsLight = new BrushSettings();
        public static BrushSettings BrushSettingsHdr = new BrushSettings();
        public static BrushSettings BrushSettingsSmudge = new BrushSettings();
        public static BrushSettings BrushSettingsDirtyPaint = new BrushSettings();
        public static BrushSettings BrushSettingsDarkMakeup = new BrushSettings();
        public static BrushSettings BrushSettingsLightMakeup = new BrushSettings();
        public static BrushSettings BrushSettingsTint = new BrushSettings();

        /// <summary>
        /// Plain faces are stored under their value, bitmap tip i under 10 + i.
        /// </summary>
        public static int SettingsIndexFromBrushFace(BrushFaceType faceType)
        {
            int index = (int)faceType;
            if ((faceType & BrushFaceType.Bitmap) == BrushFaceType.Bitmap)
            {
                index = index - (int)BrushFaceType.Bitmap + 10;
            }
            return index;
        }

        /// <summary>
        /// Gives the brush the face chosen for it, if any, and the slider values stored for its face, or else stores its
        /// own values for its face.
        /// </summary>
        public static void RestoreFaceTypeBrushSettings(IFaceTypeBrush brush)
        {
            if (brush.Settings.FaceType.HasValue)
            {
                brush.FaceType = brush.Settings.FaceType.Value;
            }
            BrushFaceSettings settings = brush.Settings.FaceSettings[SettingsIndexFromBrushFace(brush.FaceType)];
            if (settings.Size <= 0)
            {
                StoreFaceTypeBrushSettings(brush);
                return;
            }

            if (brush is ISizeBrush)
                ((ISizeBrush)brush).Size = settings.Size;
            if (brush is IJitterBrush)
                ((IJitterBrush)brush).Jitter = settings.Jitter;
            if (brush is IHardnessBrush)
                ((IHardnessBrush)brush).Hardness = settings.Hardness;
            if (brush is IOpacityBrush)
                ((IOpacityBrush)brush).Opacity = settings.Opacity;
            if (brush is ISpacingBrush)
                ((ISpacingBrush)brush).Spacing = settings.Spacing;
        }

        /// <summary>
        /// Stores the brush's face and all its slider values for it, so that a slider moved later changes one value of a
        /// whole entry and a restore gives back what the sliders showed, not zeros for the ones left untouched.
        /// </summary>
        public static void StoreFaceTypeBrushSettings(IFaceTypeBrush brush)
        {
            brush.Settings.FaceType = brush.FaceType;
            BrushFaceSettings settings = new BrushFaceSettings();
            if (brush is ISizeBrush)
                settings.Size = ((ISizeBrush)brush).Size;
            if (brush is IJitterBrush)
                settings.Jitter = ((IJitterBrush)brush).Jitter;
            if (brush is IHardnessBrush)
                settings.Hardness = ((IHardnessBrush)brush).Hardness;
            if (brush is IOpacityBrush)
                settings.Opacity = ((IOpacityBrush)brush).Opacity;
            if (brush is ISpacingBrush)
                settings.Spacing = ((ISpacingBrush)brush).Spacing;
            brush.Settings.FaceSettings[SettingsIndexFromBrushFace(brush.FaceType)] = settings;
        }

        #endregion

        private static WriteableBitmap _bitmapColorWheel;

        /// <summary>
        /// The 291 x 291 colour wheel: the hue turns around the centre and the colour goes from white at the centre
        /// to full at the rim (radius 139).
        /// </summary>
        public static WriteableBitmap BitmapColorWheel
        {
            get
            {
                if (_bitmapColorWheel == null)
                {
                    _bitmapColorWheel = new WriteableBitmap(291, 291);
                    for (int y = 0; y < 291; y++)
                    {
                        for (int x = 0; x < 291; x++)
                        {
                            double radius = Math.Sqrt((x - 145) * (x - 145) + (y - 145) * (y - 145));
                            if (radius <= 139)
                            {
                                double hue = Math.Atan2(y - 145, x - 145) * 180 / Math.PI;
                                Color c = ColorHelper.ConvertHsvToRgb((float)hue, (float)(radius / 139), 1);
                                _bitmapColorWheel.Pixels[y * 291 + x] = ColorHelper.IntFromColor(c);
                            }
                        }
                    }
                }
                return _bitmapColorWheel;
            }
        }

        public static void UpdateNewStrokeButtonState()
        {
            if (NewStrokeButtonStateChanged != null)
                NewStrokeButtonStateChanged();
        }

        /// <summary>
        /// Screen size in pixels, the output size of the phone crop preset.
        /// </summary>
        public const int SCREEN_PHYSICAL_WIDTH = 480;
        public const int SCREEN_PHYSICAL_HEIGHT = 800;

        /// <summary>
        /// Longest side, in pixels, a crop is sampled to.
        /// </summary>
        public static double SamplingQuality = 1024;

        /// <summary>
        /// Set by the crop export: rows at the bottom of the picture that are not part of it, and
        /// whether the picture is stored turned by 90 degrees.
        /// </summary>
        public static double ImageBottomDistance;
        public static bool MustTranspose;

        public static bool ColorPickerTipShown;
        public static bool FineColorPickerActivatedAtLeastOnce;
        public static bool TutorialGradientShown;

        public static ColorInfo CurrentBackgroundColor = new ColorInfo(Colors.White);

        private const int RECENT_COLOR_COUNT = 6;
        private const int SAVED_COLOR_COUNT = 5;

        /// <summary>
        /// Slots 0 to 5 are the recent colours, the newest in slot 5; slots 6 to 10 are the saved
        /// colours. Each slot's brush shows its colour.
        /// </summary>
        public static ColorInfo[] RecentAndSavedColors = CreateRecentAndSavedColors();
        public static SolidColorBrush[] RecentAndSavedBrushes = CreateRecentAndSavedBrushes();

        /// <summary>
        /// The brush the user paints with; setting it switches both the painting brush and the
        /// preview brush.
        /// </summary>
        public static BrushType CurrentBrushType
        {
            get { return AvailableTools.Brush.BrushType; }
            set
            {
                AvailableTools.Brush.BrushType = value;
                AvailableTools.PreviewBrush.BrushType = value;
            }
        }

        /// <summary>
        /// Puts a copy of the colour into the newest recent slot, moving the others one slot
        /// older; a colour already among the recent ones moves to the newest slot instead.
        /// </summary>
        public static void AddRecentColor(ColorInfo color)
        {
            int from = 0;
            for (int i = RECENT_COLOR_COUNT - 1; i >= 0; i--)
            {
                if (RecentAndSavedColors[i].Color == color.Color)
                {
                    from = i;
                    break;
                }
            }

            ColorInfo newest = RecentAndSavedColors[from];
            for (int i = from; i < RECENT_COLOR_COUNT - 1; i++)
            {
                RecentAndSavedColors[i] = RecentAndSavedColors[i + 1];
            }
            newest.Color = color.Color;
            newest.X = color.X;
            newest.Y = color.Y;
            newest.FineX = color.FineX;
            newest.FineY = color.FineY;
            RecentAndSavedColors[RECENT_COLOR_COUNT - 1] = newest;

            for (int i = 0; i < RECENT_COLOR_COUNT; i++)
            {
                RecentAndSavedBrushes[i].Color = RecentAndSavedColors[i].Color;
            }
        }

        private static ColorInfo[] CreateRecentAndSavedColors()
        {
            Color red = Color.FromArgb(255, 255, 0, 0);
            Color green = Color.FromArgb(255, 0, 255, 0);
            Color blue = Color.FromArgb(255, 0, 0, 255);
            Color yellow = Color.FromArgb(255, 255, 255, 0);
            Color[] colors = new Color[]
            {
                Colors.Black, Colors.White, blue, green, yellow, red,
                Colors.White, Colors.Black, red, green, blue,
            };
            var infos = new ColorInfo[RECENT_COLOR_COUNT + SAVED_COLOR_COUNT];
            for (int i = 0; i < infos.Length; i++)
            {
                infos[i] = new ColorInfo(colors[i]);
            }
            return infos;
        }

        private static SolidColorBrush[] CreateRecentAndSavedBrushes()
        {
            var brushes = new SolidColorBrush[RecentAndSavedColors.Length];
            for (int i = 0; i < brushes.Length; i++)
            {
                brushes[i] = new SolidColorBrush(RecentAndSavedColors[i].Color);
            }
            return brushes;
        }

        #region Screen

        public const int SCREEN_WIDTH = 480;
        public const int SCREEN_HEIGHT = 800;

        public static float OneOverScaleFactor
        {
            get { return 1 / ScaleFactor; }
        }

        /// <summary>
        /// The scale factor in percent: 100 on a 480 x 800 screen.
        /// </summary>
        public static int ScaleFactorMul100
        {
            get { return (int)Math.Round(ScaleFactor * 100); }
        }

        /// <summary>
        /// The page background behind the picture (the phone's dark theme), premultiplied ARGB.
        /// </summary>
        public const int BackUiColorInt = unchecked((int)0xFF000000);

        #endregion

        #region Navigation

        public static readonly Uri MainPageUri = new Uri("/MainPage.xaml", UriKind.Relative);
        public static readonly Uri EffectPageUri = new Uri("/EffectPage.xaml", UriKind.Relative);
        public static readonly Uri MoldPageUri = new Uri("/MoldPage.xaml", UriKind.Relative);
        public static readonly Uri ObjectPageUri = new Uri("/ObjectPage.xaml", UriKind.Relative);
        public static readonly Uri StickersPageUri = new Uri("/StickersPage.xaml", UriKind.Relative);
        public static readonly Uri TrialPageUri = new Uri("/TrialPage.xaml", UriKind.Relative);
        public static readonly Uri HelpPageUri = new Uri("/HelpPage.xaml", UriKind.Relative);
        public static readonly Uri OverlayPageUri = new Uri("/OverlayPage.xaml", UriKind.Relative);
        public static readonly Uri CopyPastePageUri = new Uri("/CopyPastePage.xaml", UriKind.Relative);
        public static readonly Uri CollagePageUri = new Uri("/CollagePage.xaml", UriKind.Relative);
        public static readonly Uri CropPageUri = new Uri("/CropPage.xaml", UriKind.Relative);
        public static readonly Uri CaptionPageUri = new Uri("/CaptionPage.xaml", UriKind.Relative);
        public static readonly Uri SettingsPageUri = new Uri("/SettingsPage.xaml", UriKind.Relative);
        public static readonly Uri SearchPageUri = new Uri("/SearchPage.xaml", UriKind.Relative);

        /// <summary>
        /// Navigates unless there is no navigation service (a dialog whose host took it back) or a
        /// navigation is already under way (a second tap while the first one is still running).
        /// </summary>
        public static void NavigateSafe(NavigationService navigationService, Uri uri)
        {
            if (navigationService == null)
            {
                return;
            }

            try
            {
                navigationService.Navigate(uri);
            }
            catch (InvalidOperationException)
            {
                // Navigation is not allowed while another navigation is in progress
            }
        }

        #endregion

        #region Fast app switching

        /// <summary>
        /// Set by the App's lifetime events: true while the app comes back to a page that was kept
        /// in memory. Pages read it through GetIsFastAppSwitchingAndReset.
        /// </summary>
        public static bool _isFastAppSwitchingDontUseInPages;

        /// <summary>
        /// The address the phone gives a page's navigation events when the app is left for another.
        /// </summary>
        private const string ExternalUri = "app://external/";

        /// <summary>
        /// True once after the app came back to a page it had kept in memory, so the page keeps its
        /// state instead of setting itself up again.
        /// </summary>
        public static bool GetIsFastAppSwitchingAndReset()
        {
            bool isFastAppSwitching = _isFastAppSwitchingDontUseInPages;
            _isFastAppSwitchingDontUseInPages = false;
            return isFastAppSwitching;
        }

        /// <summary>
        /// True for the navigation away from a page that happens when the app is left for another:
        /// the page stays, so it must not tear itself down.
        /// </summary>
        public static bool IsFastAppSwitchingUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri && uri.OriginalString.StartsWith(ExternalUri, StringComparison.OrdinalIgnoreCase);
        }

        public static void ResetFastAppSwitchingFlag()
        {
            _isFastAppSwitchingDontUseInPages = false;
        }

        #endregion

        #region Picture being edited

        public static ImageData MainImage;

        /// <summary>
        /// Decodes a picture from the chooser or the camera, scaled down so that its longer side is
        /// at most SamplingQuality.
        /// </summary>
        public static WriteableBitmap DecodeImage(Stream stream)
        {
            int maxSize = (int)SamplingQuality;
            return PictureDecoder.DecodeJpeg(stream, maxSize, maxSize);
        }

        /// <summary>
        /// Pixels of the main image a page handed back without saving or discarding them, and the
        /// paint mode that goes with them; the main page restores them.
        /// </summary>
        public static int[] SavePixelsIfAny;
        public static PaintMode SaveMode;

        public static SelectedEffect SelectedEffect;

        /// <summary>
        /// Images of pages in the back stack whose sources may be released; a page that shows them
        /// again takes them off first.
        /// </summary>
        public static Dictionary<Image, bool> ImagesToRelease = new Dictionary<Image, bool>();

        public static void RemoveImageReference(Image image)
        {
            ImagesToRelease.Remove(image);
        }

        public static void ReleaseImages()
        {
            foreach (Image image in ImagesToRelease.Keys)
            {
                image.Source = null;
            }
            ImagesToRelease.Clear();
        }


        #endregion

        #region Saving and sharing

        public enum SaveLocation
        {
            Phone,
            Facebook,
            Email
        }

        public static SaveLocation SaveTo;

        /// <summary>
        /// The Facebook token the login gave.
        /// </summary>
        public static string AccessToken;

        /// <summary>
        /// JPEG qualities, 0 to 100.
        /// </summary>
        public static int SaveToPhoneJpegQuality = 95;
        public static int ShareOnlineJpegQuality = 85;

        #endregion

        #region Licence, store and feedback

        /// <summary>
        /// True while the app is not bought; asked of the store licence each time.
        /// </summary>
        public static bool IsTrial
        {
            get { return new LicenseInformation().IsTrial(); }
        }

        /// <summary>
        /// Addresses the feedback tasks open; the host may set them.
        /// </summary>
        public static Uri FeatureVoteUri = new Uri("http://www.example.com/fantasia/vote", UriKind.Absolute);
        public static Uri TutorialsOnlineUri = new Uri("http://www.example.com/fantasia/tutorials", UriKind.Absolute);
        public static string FeedbackEmailAddress = "feedback@example.com";

        /// <summary>
        /// The app's store page, where it is bought.
        /// </summary>
        public static void MarketplaceBuy()
        {
            new MarketplaceDetailTask().Show();
        }

        public static void MarketplaceReview()
        {
            new MarketplaceReviewTask().Show();
        }

        public static void FeedbackVoteOnFeatures()
        {
            new WebBrowserTask { Uri = FeatureVoteUri }.Show();
        }

        public static void FeedbackTutorialsOnline()
        {
            new WebBrowserTask { Uri = TutorialsOnlineUri }.Show();
        }

        /// <summary>
        /// Opens a mail to the feedback address; {0} in the subject is the app's version.
        /// </summary>
        public static void FeedbackSendEmail(string subjectFormat)
        {
            new EmailComposeTask
            {
                To = FeedbackEmailAddress,
                Subject = string.Format(subjectFormat, Version)
            }.Show();
        }

        private static string Version
        {
            get { return typeof(Globals).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Tells the user an error occurred and, if the user agrees, opens a mail with the report.
        /// </summary>
        public static void PromptUserAndReportError(string context, Exception ex, bool isUnexpected)
        {
            string message = isUnexpected ? "An unexpected error occurred." : "An error occurred.";
            if (MessageBox.Show(message + " Would you like to send an error report?", "Error", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }

            new EmailComposeTask
            {
                To = FeedbackEmailAddress,
                Subject = string.Format("Fantasia {0} error report", Version),
                Body = (context == null ? "" : context + "\n") + ex
            }.Show();
        }

        #endregion

        #region Settings and device

        public static bool ShowPreviewWhenPainting = true;
        public static bool ShowExitFullscreenNotification = true;
        public static bool ConfirmExit = true;
        public static bool IsResolutionAutoManaged;
        public static bool HiddenStuffUnlocked;
        public static bool AlwaysShowBrushOutlineInEffects;

        /// <summary>
        /// Makes a square output 1 pixel narrower, as WriteableBitmap.Render leaves out part of the
        /// last column of a transformed square picture.
        /// </summary>
        public static bool ApplySquareImageWorkaround;

        /// <summary>
        /// Effect icon size: 0 small, 1 medium, 2 large.
        /// </summary>
        public static int IconSize = 2;

        private static bool _runWhenLocked;

        /// <summary>
        /// Keeps the app running under the lock screen.
        /// </summary>
        public static bool RunWhenLocked
        {
            get { return _runWhenLocked; }
            set
            {
                _runWhenLocked = value;
                if (PhoneApplicationService.Current != null)
                {
                    PhoneApplicationService.Current.ApplicationIdleDetectionMode = value ? IdleDetectionMode.Disabled : IdleDetectionMode.Enabled;
                }
            }
        }

        private const long MB = 1024 * 1024;

        /// <summary>
        /// The phone lets the app use at most 90 MB (a 256 MB phone).
        /// </summary>
        public static bool IsMaxMem90Mb
        {
            get { return DeviceStatus.ApplicationMemoryUsageLimit <= 90 * MB; }
        }

        /// <summary>
        /// The phone lets the app use more than 90 MB but at most 150 MB.
        /// </summary>
        public static bool IsMaxMem150Mb
        {
            get { return !IsMaxMem90Mb && DeviceStatus.ApplicationMemoryUsageLimit <= 150 * MB; }
        }

        public static bool CopyTipsShown;
        public static bool DasImageOnlineReminderShown;

        /// <summary>
        /// Every help tip shows again.
        /// </summary>
        public static void ResetHelpTips()
        {
            CopyTipsShown = false;
            DasImageOnlineReminderShown = false;
            ColorPickerTipShown = false;
            TutorialGradientShown = false;
            FineColorPickerActivatedAtLeastOnce = false;
        }

        /// <summary>
        /// Gives every brush the face and slider values of a first start, stored as the only ones. The brushes hold these
        /// objects, so they are set in place.
        /// </summary>
        public static void ResetBrushSettings()
        {
            CopyBrushSettings(_firstStartBrushSettings, AllBrushSettings());
            Fantasia.Tools.AvailableTools.Brush.RestoreFaceTypeBrushSettings();
            Fantasia.Tools.AvailableTools.PreviewBrush.RestoreFaceTypeBrushSettings();
        }

        #endregion

        #region State

        private static bool _stateLoaded;

        /// <summary>
        /// Every brush's face and slider values on a first start.
        /// </summary>
        private static BrushSettings[] _firstStartBrushSettings;

        /// <summary>
        /// Reads the settings saved by SaveState, once.
        /// </summary>
        public static void LoadStateIfNeeded()
        {
            if (_stateLoaded)
            {
                return;
            }
            _stateLoaded = true;

            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            ShowPreviewWhenPainting = Read(settings, "ShowPreviewWhenPainting", ShowPreviewWhenPainting);
            ShowExitFullscreenNotification = Read(settings, "ShowExitFullscreenNotification", ShowExitFullscreenNotification);
            ConfirmExit = Read(settings, "ConfirmExit", ConfirmExit);
            RunWhenLocked = Read(settings, "RunWhenLocked", RunWhenLocked);
            SaveToPhoneJpegQuality = Read(settings, "SaveToPhoneJpegQuality", SaveToPhoneJpegQuality);
            ShareOnlineJpegQuality = Read(settings, "ShareOnlineJpegQuality", ShareOnlineJpegQuality);
            SamplingQuality = Read(settings, "SamplingQuality", SamplingQuality);
            IsResolutionAutoManaged = Read(settings, "IsResolutionAutoManaged", IsResolutionAutoManaged);
            HiddenStuffUnlocked = Read(settings, "HiddenStuffUnlocked", HiddenStuffUnlocked);
            ApplySquareImageWorkaround = Read(settings, "ApplySquareImageWorkaround", ApplySquareImageWorkaround);
            IconSize = Read(settings, "IconSize", IconSize);
            CopyTipsShown = Read(settings, "CopyTipsShown", CopyTipsShown);
            DasImageOnlineReminderShown = Read(settings, "DasImageOnlineReminderShown", DasImageOnlineReminderShown);
            ColorPickerTipShown = Read(settings, "ColorPickerTipShown", ColorPickerTipShown);
            TutorialGradientShown = Read(settings, "TutorialGradientShown", TutorialGradientShown);
            FineColorPickerActivatedAtLeastOnce = Read(settings, "FineColorPickerActivatedAtLeastOnce", FineColorPickerActivatedAtLeastOnce);

            int[] colors = Read<int[]>(settings, "Colors", null);
            if (colors != null)
            {
                ReadColor(colors, 0, CurrentColor);
                ReadColor(colors, 5, CurrentBackgroundColor);
                for (int i = 0; i < RecentAndSavedColors.Length && 10 + i * 5 < colors.Length; i++)
                {
                    ReadColor(colors, 10 + i * 5, RecentAndSavedColors[i]);
                    RecentAndSavedBrushes[i].Color = RecentAndSavedColors[i].Color;
                }
            }

            // The brushes still hold the values BrushTool gave them: these are stored for a reset.
            Fantasia.Tools.AvailableTools.Brush.RestoreFaceTypeBrushSettings();
            _firstStartBrushSettings = Array.ConvertAll(AllBrushSettings(), s => new BrushSettings());
            CopyBrushSettings(AllBrushSettings(), _firstStartBrushSettings);
            BrushSettings[] brushSettings = Read<BrushSettings[]>(settings, "BrushSettings", null);
            if (brushSettings != null)
            {
                CopyBrushSettings(brushSettings, AllBrushSettings());
            }
            Fantasia.Tools.AvailableTools.Brush.RestoreFaceTypeBrushSettings();
            Fantasia.Tools.AvailableTools.PreviewBrush.RestoreFaceTypeBrushSettings();
            CurrentBrushType = (Fantasia.Brushes.BrushType)Read(settings, "BrushType", (int)Fantasia.Brushes.BrushType.Paint);

            MainImage = LoadImage();

            Facebook.Api.AppId = FacebookAppId;
            string server = Environment.GetEnvironmentVariable(FacebookServerSetting);
            if (!string.IsNullOrEmpty(server))
            {
                Facebook.Api.GraphRootUrl = server;
                Facebook.Api.PostPhotoUri = new Uri(server + "/me/photos", UriKind.Absolute);
                Facebook.Api.PostMessageUri = new Uri(server + "/me/feed", UriKind.Absolute);
                Facebook.Api.LoadFriendsUri = new Uri(server + "/me/friends", UriKind.Absolute);
                Facebook.Api.AmazonS3BucketUri = new Uri(server + "/s3/example-bucket", UriKind.Absolute);
                Facebook.Api.LoginRedirectUrl = server + "/connect/login_success.html";
            }
        }

        /// <summary>
        /// Writes the settings into the application settings of the isolated storage.
        /// </summary>
        public static void SaveState()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            settings["ShowPreviewWhenPainting"] = ShowPreviewWhenPainting;
            settings["ShowExitFullscreenNotification"] = ShowExitFullscreenNotification;
            settings["ConfirmExit"] = ConfirmExit;
            settings["RunWhenLocked"] = RunWhenLocked;
            settings["SaveToPhoneJpegQuality"] = SaveToPhoneJpegQuality;
            settings["ShareOnlineJpegQuality"] = ShareOnlineJpegQuality;
            settings["SamplingQuality"] = SamplingQuality;
            settings["IsResolutionAutoManaged"] = IsResolutionAutoManaged;
            settings["HiddenStuffUnlocked"] = HiddenStuffUnlocked;
            settings["ApplySquareImageWorkaround"] = ApplySquareImageWorkaround;
            settings["IconSize"] = IconSize;
            settings["CopyTipsShown"] = CopyTipsShown;
            settings["DasImageOnlineReminderShown"] = DasImageOnlineReminderShown;
            settings["ColorPickerTipShown"] = ColorPickerTipShown;
            settings["TutorialGradientShown"] = TutorialGradientShown;
            settings["FineColorPickerActivatedAtLeastOnce"] = FineColorPickerActivatedAtLeastOnce;

            int[] colors = new int[10 + RecentAndSavedColors.Length * 5];
            WriteColor(colors, 0, CurrentColor);
            WriteColor(colors, 5, CurrentBackgroundColor);
            for (int i = 0; i < RecentAndSavedColors.Length; i++)
            {
                WriteColor(colors, 10 + i * 5, RecentAndSavedColors[i]);
            }
            settings["Colors"] = colors;
            settings["BrushSettings"] = AllBrushSettings();
            settings["BrushType"] = (int)CurrentBrushType;
            settings.Save();

            SaveImage(MainImage);
        }

        /// <summary>
        /// The app's id at the Graph API; the real one is not in the sources.
        /// </summary>
        public const string FacebookAppId = "123456";

        /// <summary>
        /// The environment value, read at start, that points the Graph and S3 addresses at a server such as
        /// http://127.0.0.1:8085 (the stand-in in stubs/FacebookServer).
        /// </summary>
        public const string FacebookServerSetting = "FANTASIA_FACEBOOK_SERVER";

        private const string ImageFileName = "MainImage.dat";

        private static BrushSettings[] AllBrushSettings()
        {
            return new[] { BrushSettingsPaint, BrushSettingsHighlight, BrushSettingsLight, BrushSettingsHdr, BrushSettingsSmudge,
                BrushSettingsDirtyPaint, BrushSettingsDarkMakeup, BrushSettingsLightMakeup, BrushSettingsTint };
        }

        private static void CopyBrushSettings(BrushSettings[] from, BrushSettings[] to)
        {
            for (int i = 0; i < to.Length && i < from.Length; i++)
            {
                to[i].FaceType = from[i].FaceType;
                Array.Copy(from[i].FaceSettings, to[i].FaceSettings, Math.Min(from[i].FaceSettings.Length, to[i].FaceSettings.Length));
            }
        }

        private static void WriteColor(int[] to, int index, ColorInfo color)
        {
            to[index] = ColorHelper.IntFromColor(color.Color);
            to[index + 1] = color.X;
            to[index + 2] = color.Y;
            to[index + 3] = color.FineX;
            to[index + 4] = color.FineY;
        }

        private static void ReadColor(int[] from, int index, ColorInfo color)
        {
            int c = from[index];
            color.Color = Color.FromArgb((byte)(c >> 24), (byte)(c >> 16), (byte)(c >> 8), (byte)c);
            color.X = from[index + 1];
            color.Y = from[index + 2];
            color.FineX = from[index + 3];
            color.FineY = from[index + 4];
        }

        /// <summary>
        /// Keeps the picture being edited, pixel for pixel, in the isolated storage.
        /// </summary>
        private static void SaveImage(ImageData image)
        {
            if (image == null)
            {
                return;
            }

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new BinaryWriter(store.CreateFile(ImageFileName)))
            {
                writer.Write(image.Width);
                writer.Write(image.Height);
                foreach (int pixel in image.CommitSurface.Pixels)
                {
                    writer.Write(pixel);
                }
            }
        }

        private static ImageData LoadImage()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(ImageFileName))
                {
                    return null;
                }

                using (var reader = new BinaryReader(store.OpenFile(ImageFileName, FileMode.Open, FileAccess.Read)))
                {
                    var bitmap = new WriteableBitmap(reader.ReadInt32(), reader.ReadInt32());
                    for (int i = 0; i < bitmap.Pixels.Length; i++)
                    {
                        bitmap.Pixels[i] = reader.ReadInt32();
                    }
                    return new ImageData(bitmap);
                }
            }
        }

        private static T Read<T>(IsolatedStorageSettings settings, string key, T defaultValue)
        {
            T value;
            return settings.TryGetValue(key, out value) ? value : defaultValue;
        }

        #endregion

        /// <summary>
        /// Bitmaps shared by the pickers and the brushes, made on first use.
        /// </summary>
        public static class Bitmaps
        {
            private const int BRUSH_TIP_COUNT = 14;
            private const int BRUSH_TIP_SIZE = 64;

            private static SilverlightBitmap _effectPreview;
            private static WriteableBitmap _lineColorPicker;
            private static BrushTip[] _brushTips;

            /// <summary>
            /// The picture the effect brushes show their effect on in previews.
            /// </summary>
            public static SilverlightBitmap EffectPreview
            {
                get
                {
                    if (_effectPreview == null)
                    {
                        using (Stream stream = Application.GetResourceStream(new Uri("/Fantasia.Secondary;component/Images/preview." + ProceduralBrush.ScaleSuffix + ".jpg", UriKind.Relative)).Stream)
                        {
                            var bitmap = new WriteableBitmap(1, 1);
                            bitmap.SetSource(stream);
                            _effectPreview = new SilverlightBitmap(bitmap);
                        }
                    }
                    return _effectPreview;
                }
            }

            /// <summary>
            /// The 364 x 60 colour strip of the small pickers: the hues from left to right, from white at the top
            /// through the full colour to black at the bottom.
            /// </summary>
            public static WriteableBitmap LineColorPicker
            {
                get
                {
                    if (_lineColorPicker == null)
                    {
                        _lineColorPicker = new WriteableBitmap(364, 60);
                        for (int y = 0; y < 60; y++)
                        {
                            for (int x = 0; x < 364; x++)
                            {
                                float light = y / 59f;
                                Color c = ColorHelper.ConvertHsvToRgb(x * 360f / 364, Math.Min(1, light * 2), Math.Min(1, 2 - light * 2));
                                _lineColorPicker.Pixels[y * 364 + x] = ColorHelper.IntFromColor(c);
                            }
                        }
                    }
                    return _lineColorPicker;
                }
            }

            /// <summary>
            /// Bitmap brush tip i: a placeholder that covers its whole square, as the tip art is not in the sources.
            /// </summary>
            public static BrushTip GetBrush(int index)
            {
                if (_brushTips == null)
                {
                    _brushTips = new BrushTip[BRUSH_TIP_COUNT];
                    for (int i = 0; i < BRUSH_TIP_COUNT; i++)
                    {
                        var face = new OpacityBitmap { Width = BRUSH_TIP_SIZE, Height = BRUSH_TIP_SIZE, Data = new byte[BRUSH_TIP_SIZE * BRUSH_TIP_SIZE] };
                        for (int p = 0; p < face.Data.Length; p++)
                        {
                            face.Data[p] = 255;
                        }
                        _brushTips[i] = new BrushTip { Face = face };
                    }
                }
                return _brushTips[index];
            }

            private static SilverlightBitmap _brushPreview;

            /// <summary>
            /// The surface the brush panel draws its sample stroke on.
            /// </summary>
            public static SilverlightBitmap BrushPreview
            {
                get
                {
                    if (_brushPreview == null)
                    {
                        _brushPreview = new SilverlightBitmap((int)(360 * ProceduralBrush.ScaleFactor), (int)(100 * ProceduralBrush.ScaleFactor));
                    }
                    return _brushPreview;
                }
            }

            /// <summary>
            /// True once the brush tips are made, so their thumbnails can be shown at once.
            /// </summary>
            public static bool AllBrushesLoaded
            {
                get { return _brushTips != null; }
            }

            private static SilverlightBitmap _effect;
            private static byte[] _lastEffectOpacityMask;

            /// <summary>
            /// A scratch layer the size of the main image.
            /// </summary>
            public static SilverlightBitmap Effect
            {
                get
                {
                    if (_effect == null || _effect.Width != MainImage.Width || _effect.Height != MainImage.Height)
                    {
                        _effect = new SilverlightBitmap(MainImage.Width, MainImage.Height);
                    }
                    return _effect;
                }
            }

            /// <summary>
            /// The opacity mask of the last applied effect, one byte a pixel of the main image.
            /// </summary>
            public static byte[] LastEffectOpacityMask
            {
                get
                {
                    int length = MainImage.Width * MainImage.Height;
                    if (_lastEffectOpacityMask == null || _lastEffectOpacityMask.Length != length)
                    {
                        _lastEffectOpacityMask = new byte[length];
                    }
                    return _lastEffectOpacityMask;
                }
            }
        }
    }
}
