/*
 * Runs the painting screen around the shared Globals.MainImage. The constructor builds the app bar
 * once. Every arrival makes sure a picture exists, takes back pixels left by another page, opens a
 * file shared from another app, then binds the image frame and registers this page's callbacks in
 * Globals. Every departure, except to fast app switching, undoes that binding and commits the
 * pending stroke, so the steps in OnNavigatedTo and OnNavigatedFrom must stay paired. One dialog
 * slot holds the file menu, the brush panel or a tip. Back first closes that dialog, then leaves
 * full screen, then may ask before exiting. Opened, captured, shared and blank pictures all go
 * through ReplacePicture, which records the undo steps.
 */
namespace FantasiaPhone
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Navigation;
    using Fantasia;
    using Fantasia.Imaging;
    using Fantasia.Imaging.Silverlight;
    using Fantasia.Tools;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Tasks;
    using Windows.Phone.Storage.SharedAccess;
    using Windows.Storage;

    /// <summary>
    /// The home page: the picture being painted, the bar with the file menu, the brush and colour
    /// panel, the effects, undo, redo and the new-stroke switch.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Both tasks report to Photo_Completed, so a chosen photo and a captured one are handled
        /// the same way.
        /// </summary>
        private readonly PhotoChooserTask _photoChooser = new PhotoChooserTask();
        private readonly CameraCaptureTask _camera = new CameraCaptureTask();

        /// <summary>
        /// Created on first use and then kept, so each panel keeps its state between openings.
        /// </summary>
        private FileOpsControl _fileOps;
        private BrushAndColorControl _brushAndColor;
        /// <summary>
        /// The dialog now in dialogHost, or null; ShowDialog and HideDialog keep at most one open.
        /// </summary>
        private IDialog _dialog;

        private AppBarItem _btnUndo;
        private AppBarItem _btnRedo;
        private AppBarItem _btnNewStroke;
        /// <summary>
        /// Per page instance, so the new-stroke tip appears the first time the switch is checked on
        /// this page.
        /// </summary>
        private bool _newStrokeTipShown;

        public MainPage()
        {
            InitializeComponent();

            imageFrame.ColorSelected += imageFrame_ColorSelected;
            _photoChooser.Completed += Photo_Completed;
            _camera.Completed += Photo_Completed;

            _btnUndo = NewBarItem("barUndo", "undo", AppBarItemType.Button, Undo_Click);
            _btnRedo = NewBarItem("barRedo", "redo", AppBarItemType.Button, Redo_Click);
            // A check box gets no click handler; its Checked and Unchecked callbacks are set on
            // the next lines instead.
            _btnNewStroke = NewBarItem("barNewStroke", "new stroke", AppBarItemType.CheckBox, null);
            _btnNewStroke.Checked = NewStroke_Checked;
            _btnNewStroke.Unchecked = NewStroke_Unchecked;
            appBar.SetItems(new List<AppBarItem>
            {
                NewBarItem("barFile", "file", AppBarItemType.Button, File_Click),
                NewBarItem("barBrush", "brush", AppBarItemType.Button, Brush_Click),
                NewBarItem("barEffects", "effects", AppBarItemType.Button, Effects_Click),
                _btnUndo,
                _btnRedo,
                _btnNewStroke,
                NewBarItem("barFullscreen", "full screen", AppBarItemType.Button, Fullscreen_Click),
            });

            // While the licence is a trial, the page carries an ad with its buy button.
            if (Globals.IsTrial)
            {
                panelAds.Children.Add(new AdsControl(null, true));
            }
        }

        /// <summary>
        /// The name also names the icon, for example "barUndo" loads "/Images/AppBar/barUndo.png",
        /// so renaming an item means renaming its image too.
        /// </summary>
        private static AppBarItem NewBarItem(string name, string title, AppBarItemType type, NotificationHandler click)
        {
            var icon = new BitmapImage(new Uri("/Images/AppBar/" + name + ".png", UriKind.Relative));
            return new AppBarItem(icon, title, type, 0) { Name = name, Click = click };
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Called to reset the fast-switching flag; this page does not branch on its result.
            Globals.GetIsFastAppSwitchingAndReset();

            // The first arrival starts with a blank picture.
            if (Globals.MainImage == null)
            {
                Globals.MainImage = new ImageData(NewBlankPicture());
            }

            // CopyPastePage left without Save or Discard hands back the pixels it started from.
            if (Globals.SavePixelsIfAny != null)
            {
                // The pixels are written back only in OpacityLayer mode. Array.Copy needs the
                // picture to hold at least as many pixels as were saved, that is, the picture size
                // must not have changed since.
                if (Globals.SaveMode == PaintMode.OpacityLayer)
                {
                    Array.Copy(Globals.SavePixelsIfAny, Globals.MainImage.CommitSurface.Pixels, Globals.SavePixelsIfAny.Length);
                    Globals.MainImage.Invalidate();
                    Globals.MainImage.MarkClean();
                }
                // Cleared in every mode, so saved pixels are handed back at most once.
                Globals.SavePixelsIfAny = null;
            }

            // Another app hands a picture through the file association (CustomURIMapper).
            string fileToken;
            // Only a New navigation opens the shared file, so coming back to this page with Back
            // does not open the same file again.
            if (e.NavigationMode == NavigationMode.New && NavigationContext.QueryString.TryGetValue("fileToken", out fileToken))
            {
                OpenSharedFile(fileToken);
            }

            imageFrame.SetImage(Globals.MainImage);
            imageFrame.CurrentTool = AvailableTools.Brush;
            imageFrame.Fit();
            imageFrame.InitTrackingResources();
            // Subscribed on every arrival and removed in OnNavigatedFrom; a second arrival without
            // a departure in between would subscribe twice.
            Globals.MainImage.ImageChanged += MainImage_ImageChanged;

            // Globals holds one callback of each kind, so only the page on screen receives them;
            // they are set to null again on leaving.
            Globals.NewStrokeButtonStateChanged = UpdateNewStrokeButton;
            Globals.FullscreenStateChanged = UpdateFullscreenState;
            UpdateNewStrokeButton();
            UpdateUndoRedoButtons();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // A move to fast app switching returns before any cleanup, so the frame, the
            // subscription and the callbacks stay in place while the app is away.
            if (Globals.IsFastAppSwitchingUri(e.Uri))
                return;

            base.OnNavigatedFrom(e);
            HideDialog();
            imageFrame.ReleaseTrackingResources();
            Globals.MainImage.ImageChanged -= MainImage_ImageChanged;
            // Commits the pending stroke so that the page shown next works on the finished
            // picture.
            Globals.MainImage.CommitIfNeeded();
            Globals.NewStrokeButtonStateChanged = null;
            Globals.FullscreenStateChanged = null;
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (_dialog != null)
            {
                // A dialog that returns true has handled Back itself and stays open; otherwise it
                // closes. Either way the page stays.
                if (!_dialog.BackKeyPressed())
                    HideDialog();
                e.Cancel = true;
                return;
            }

            // Only Fullscreen is undone here. MainBarHiddenDrawingOnTop falls through to the exit
            // steps.
            if (Globals.FullscreenState == FullscreenState.Fullscreen)
            {
                Globals.FullscreenState = FullscreenState.MainBarShowing;
                e.Cancel = true;
                return;
            }

            if (Globals.ConfirmExit && MessageBox.Show("Exit the app?", "Fantasia", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                e.Cancel = true;
                return;
            }

            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// A white picture the size of the screen at the working quality.
        /// </summary>
        private static WriteableBitmap NewBlankPicture()
        {
            // The height is capped by SamplingQuality and the width keeps the screen's
            // proportions. For a 480 by 800 screen with SamplingQuality 400, the height is 400 and
            // the width 400 * 480 / 800 = 240. Multiplying before the integer division keeps the
            // width from being rounded early.
            int height = (int)Math.Min(Globals.SamplingQuality, Globals.SCREEN_HEIGHT);
            int width = height * Globals.SCREEN_WIDTH / Globals.SCREEN_HEIGHT;
            var bitmap = new WriteableBitmap(width, height);
            for (int i = 0; i < bitmap.Pixels.Length; i++)
            {
                // In the ARGB layout of WriteableBitmap.Pixels, every bit set is opaque white. The
                // value is above int.MaxValue, so it needs unchecked.
                bitmap.Pixels[i] = unchecked((int)0xFFFFFFFF);
            }
            return bitmap;
        }

        #region Dialogs

        private void ShowDialog(IDialog dialog)
        {
            // The old dialog is hidden first so that only one dialog is ever subscribed to
            // Dialog_Result. OnDisplaying runs before the element is placed, and OnDisplayed after
            // it is visible.
            HideDialog();
            _dialog = dialog;
            _dialog.Result += Dialog_Result;
            _dialog.OnDisplaying();
            dialogHost.Content = _dialog.Element;
            dialogHost.Visibility = Visibility.Visible;
            _dialog.OnDisplayed();
        }

        private void HideDialog()
        {
            if (_dialog == null)
                return;

            _dialog.OnHiding();
            // Unsubscribed, so a result raised later by a hidden dialog no longer reaches this
            // page.
            _dialog.Result -= Dialog_Result;
            dialogHost.Content = null;
            dialogHost.Visibility = Visibility.Collapsed;
            _dialog = null;
        }

        private void Dialog_Result(IDialog sender, ResultType result, bool uiDismissed)
        {
            // A result that leaves the dialog's UI up is ignored here; only a dismissal closes the
            // host.
            if (uiDismissed)
                HideDialog();
        }

        #endregion

        #region Bar

        private void File_Click()
        {
            if (_fileOps == null)
                _fileOps = new FileOpsControl();

            ShowDialog(_fileOps);
            // The callbacks are assigned again each time the menu opens. Each one hides the menu
            // before starting its task, so the menu is already gone when the task returns.
            _fileOps.NavigationService = NavigationService;
            _fileOps.OpenClick = () => { HideDialog(); _photoChooser.Show(); };
            _fileOps.CameraClick = () => { HideDialog(); _camera.Show(); };
            _fileOps.NewClick = New_Click;
        }

        private void Brush_Click()
        {
            if (_brushAndColor == null)
                _brushAndColor = new BrushAndColorControl();

            // A second press of the brush button closes the panel it opened.
            if (_dialog == _brushAndColor)
                HideDialog();
            else
                ShowDialog(_brushAndColor);
        }

        private void Effects_Click()
        {
            // Commits now so that the effects page receives the finished stroke.
            Globals.MainImage.CommitIfNeeded();
            Globals.NavigateSafe(NavigationService, new Uri("/EffectSelectPage.xaml", UriKind.Relative));
        }

        private void Undo_Click()
        {
            // The title is read before Undo, because afterwards the top of the stack is a
            // different step.
            string title = Globals.MainImage.GetUndoTitle();
            Globals.MainImage.Undo();
            // The brush is bound to the picture again after the step changes it.
            AvailableTools.Brush.SetImage(Globals.MainImage);
            tipControl.ShowTip("undo " + title);
            UpdateUndoRedoButtons();
        }

        private void Redo_Click()
        {
            // The title is read before Redo, as in Undo_Click.
            string title = Globals.MainImage.GetRedoTitle();
            Globals.MainImage.Redo();
            AvailableTools.Brush.SetImage(Globals.MainImage);
            tipControl.ShowTip("redo " + title);
            UpdateUndoRedoButtons();
        }

        /// <summary>
        /// The bar hides and the picture takes the whole screen until Back.
        /// </summary>
        private void Fullscreen_Click()
        {
            Globals.FullscreenState = FullscreenState.Fullscreen;
            if (Globals.ShowExitFullscreenNotification)
                tipControl.ShowTip("press back to leave full screen");
        }

        /// <summary>
        /// A colour picked by holding a finger on the picture becomes the paint colour.
        /// </summary>
        private void imageFrame_ColorSelected(UIElement sender, Color color)
        {
            Globals.CurrentColor.SetColor(color);
            AvailableTools.Brush.ColorChanged(color);
        }

        private void NewStroke_Checked()
        {
            Globals.NewStrokeEnabled = true;
            if (!_newStrokeTipShown)
            {
                _newStrokeTipShown = true;
                ShowDialog(new NewStrokeTipDialog());
            }
        }

        private void NewStroke_Unchecked()
        {
            Globals.NewStrokeEnabled = false;
        }

        /// <summary>
        /// The new-stroke switch is only offered for brushes that can start their work over.
        /// </summary>
        private void UpdateNewStrokeButton()
        {
            // With no current brush, or one that cannot reset, the switch is hidden.
            var brush = AvailableTools.Brush.GetCurrentBrush();
            _btnNewStroke.Visibility = brush != null && brush.SupportsReset ? Visibility.Visible : Visibility.Collapsed;
            _btnNewStroke.IsChecked = Globals.NewStrokeEnabled;
        }

        /// <summary>
        /// The bar steps aside while a stroke is drawn over it.
        /// </summary>
        private void UpdateFullscreenState()
        {
            // The bar shows only in MainBarShowing; both Fullscreen and MainBarHiddenDrawingOnTop
            // collapse it.
            appBar.Visibility = Globals.FullscreenState == FullscreenState.MainBarShowing ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpdateUndoRedoButtons()
        {
            _btnUndo.IsEnabled = Globals.MainImage.CanUndo();
            _btnRedo.IsEnabled = Globals.MainImage.CanRedo();
        }

        private void MainImage_ImageChanged(WriteableBitmap newImage, bool dimensionsChanged)
        {
            UpdateUndoRedoButtons();
            // A change of size clears the frame, binds it to the picture again and fits it. Any
            // other change only updates the undo and redo buttons.
            if (dimensionsChanged)
            {
                imageFrame.SetImage(null);
                imageFrame.SetImage(Globals.MainImage);
                imageFrame.Fit();
            }
        }

        #endregion

        #region Pictures

        private void Photo_Completed(object sender, PhotoResult e)
        {
            // A cancelled task, or one that returns no stream, leaves the picture unchanged.
            if (e.TaskResult != TaskResult.OK || e.ChosenPhoto == null)
                return;

            ReplacePicture(Globals.DecodeImage(e.ChosenPhoto), "Open");
        }

        /// <summary>
        /// The shared file is copied into the local folder under its own name, replacing an earlier
        /// copy of the same name, and is decoded from there. ReplacePicture runs after the awaits,
        /// so it can run after OnNavigatedTo has already bound the frame; the ImageChanged handler
        /// then refreshes the buttons and the frame.
        /// </summary>
        private async void OpenSharedFile(string fileToken)
        {
            string name = SharedStorageAccessManager.GetSharedFileName(fileToken);
            StorageFile file = await SharedStorageAccessManager.CopySharedFileAsync(ApplicationData.Current.LocalFolder, name, NameCollisionOption.ReplaceExisting, fileToken);
            using (Stream stream = await file.OpenStreamForReadAsync())
            {
                ReplacePicture(Globals.DecodeImage(stream), "Open");
            }
        }

        private void New_Click()
        {
            HideDialog();
            ReplacePicture(NewBlankPicture(), "New");
        }

        /// <summary>
        /// A picture the user opens, takes or starts is a new original: the stroke pending on the old one is kept as
        /// its own undo step (and, with no history yet, the old picture as "Original", so the undo of this step gives
        /// it and its eraser original back), then the new picture is the eraser's original and the brush's.
        /// </summary>
        private static void ReplacePicture(WriteableBitmap picture, string undoStackOperationName)
        {
            Globals.MainImage.CommitIfNeeded();
            if (!Globals.MainImage.CanUndo())
            {
                Globals.MainImage.AddUndoEntry("Original");
            }
            // The eraser's original is copied from the new picture before that picture becomes the
            // main image.
            Globals.MainImage.EraserOriginal = new SilverlightBitmap(picture).CloneDataOnly();
            Globals.MainImage.SetNewImage(picture, undoStackOperationName);
            AvailableTools.Brush.SetImage(Globals.MainImage);
        }

        #endregion
    }
}
