/*
 * Copies pixels from a source image onto the main image, painting them in through an opacity mask
 * with a brush; the source is either a clone of the current main image or a photo picked from the
 * phone. Loaded and OnNavigatedTo can arrive in either order, and the shared setup in
 * OnNavigatedToAndLoaded runs once both have happened. That setup snapshots the original pixels
 * into _absoluteOriginal and builds the working layers. Each brush stroke on the target frame
 * starts in OpacityLayerBrush_StartPaint. It fills _updated with what the brush reveals: the
 * source rendered at _zoomRatio for Clone and Erase, or the original pixels for Revert.
 * _currentState is the mode chosen in the UI, and _effectiveState is the mode the layers are
 * currently prepared for; a mismatch triggers re-preparation. In Adjust mode the accumulated
 * _clonedLayer is moved by _controllerTo and then baked back by CommitAdjustIfNeeded. Save merges
 * the masks, and discard restores the snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Resources;
using Fantasia;
using Fantasia.Imaging;
using Fantasia.Tools;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Utilities;
using Fantasia.Utilities;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Input.Touch;

namespace FantasiaPhone
{
    public partial class CopyPastePage : PhoneApplicationPage
    {
        #region Consts
        /// <summary>
        /// Keep in sync with property value in TPP
        /// </summary>
        private const int OverrideBrushSize = 100;
        #endregion

        #region Private fields

        /// <summary>
        /// Side of the square box, in layout units, that holds the target thumbnail. The bitmap
        /// behind it is this times Globals.ScaleFactorMul100 / 100 pixels, so a factor of 150 gives
        /// 72 pixels.
        /// </summary>
        private const int ICON_SIZE_CLONE_CURRENT_IMAGE = 48;
        /// <summary>
        /// Height of the source thumbnail in layout units; its width follows from the source aspect
        /// ratio in frameFrom_TargetSelected.
        /// </summary>
        private const int ICON_SIZE_FROM = 36;

        // We want to ensure that these stay aligned to the view port given to us by the chrome.
        // Otherwise we see odd behavior when trying to drag the status bar or navigation bar.
        // NOTE: We may not always have exactly this, for example, on a cold start we may see another Rect
        // first, but we will get here prior to being able to touch the controls.
        private Rect _topViewport = new Rect(0, 0, 480, 320);

        /// <summary>
        /// Pixel buffer for the target thumbnail, filled once by ResizeImage in
        /// OnNavigatedToAndLoaded. The integer math truncates, so a factor of 160 gives 48 * 160 /
        /// 100 = 76 pixels.
        /// </summary>
        private WriteableBitmap _bitmapThumbTo = new WriteableBitmap(ICON_SIZE_CLONE_CURRENT_IMAGE * Globals.ScaleFactorMul100 / 100, ICON_SIZE_CLONE_CURRENT_IMAGE * Globals.ScaleFactorMul100 / 100);

        /// <summary>
        /// Set by StartNewAdjust and cleared by CommitAdjustIfNeeded; while it is true, the moved
        /// clone layer still has to be rendered back into _updated and the main image.
        /// </summary>
        private bool _needToCommitAdjust;
        /// <summary>
        /// Drives the transform of imageClonedLayer while adjusting, through topRect mouse events
        /// and touch gestures, and is reset when a clone preview starts; it reports size and angle
        /// changes through TransformUpdate.
        /// </summary>
        private TransformController _controllerTo;
        /// <summary>
        /// Assigned to imageClonedLayer.CacheMode only while the layer fits within 2048 in both
        /// directions; created in OnNavigatedTo and dropped in OnNavigatedFrom.
        /// </summary>
        private BitmapCache _cache;
        /// <summary>
        /// The source image being copied from; undo is switched off for it in SetFromBitmap.
        /// </summary>
        private ImageData _sourceImage;
        /// <summary>
        /// Full-size layer holding the pixels the brush reveals. It holds the source rendered for
        /// Clone and Erase, the original snapshot for Revert, and the transformed clone layer
        /// during an adjust commit. RecalcBrush takes it from Globals.Bitmaps.Effect.
        /// </summary>
        private SilverlightBitmap _updated;
        /// <summary>
        /// Same dimensions as the main image; it accumulates the cloned result with alpha taken
        /// from the opacity mask (UpdateClonedLayer). Its alpha feeds the saved mask, and it is the
        /// layer moved in Adjust mode.
        /// </summary>
        private SilverlightBitmap _clonedLayer;
        /// <summary>
        /// Built over the pixel array returned by SetOpacityMaskPaintingMode; StartNewClone and
        /// StartNewRevert overwrite it with the current main image pixels before every new stroke.
        /// </summary>
        private SilverlightBitmap _baseLayer;
        /// <summary>
        /// Source thumbnail bitmap; it is allocated the first time a source target is reported and
        /// flipped in place by btnFlip_Click.
        /// </summary>
        private WriteableBitmap _bitmapThumbFrom;
        /// <summary>
        /// Center origin, used for the adjust layer so rotation pivots about its middle.
        /// </summary>
        private Point _zeroPointFive = new Point(.5, .5);
        /// <summary>
        /// Top-left origin, used during the clone preview so source pixel offsets map directly to
        /// translations.
        /// </summary>
        private Point _zero = new Point(0, 0);
        /// <summary>
        /// Scale of the source frame divided by the scale of the target frame. Source coordinates
        /// and the render scale are multiplied by it so the source keeps its on-screen size when
        /// drawn into the target. For example, a source scale of 0.5 and a target scale of 0.25
        /// give 2.
        /// </summary>
        private float _zoomRatio = 1;
        /// <summary>
        /// False once a stroke has changed the opacity mask and _clonedLayer has not yet been
        /// rebuilt from it; picking, adjusting and the next stroke's setup rebuild it first.
        /// </summary>
        private bool _cloneLayerIsValid = true;
        /// <summary>
        /// Selects where Touch_FrameReported sends gestures: true goes to frameFrom, false to the
        /// target side. It is set by the mouse-down handlers of each region.
        /// </summary>
        private bool _isInTopRegion = true;
        /// <summary>
        /// Null until save or discard is chosen; OnNavigatingFrom uses null to hand the original
        /// pixels back through Globals.SavePixelsIfAny.
        /// </summary>
        private bool? _saveChanges = null;
        private TutorialClone _tutorial;
        private bool _isShowingSettings;
        /// <summary>
        /// Time the photo chooser was shown; a cancel arriving within one second of it is reported
        /// as the chooser being blocked.
        /// </summary>
        private DateTime _photoChooserStarted;
        /// <summary>
        /// Bitmap currently shown by imageClonedLayer, or null; SetCloneLayerBitmap compares
        /// against it to skip repeated assignments.
        /// </summary>
        private WriteableBitmap _bitmap;
        /// <summary>
        /// Copy of the main image pixels taken on entry to the page. Revert strokes, the start of
        /// an adjust, discard, and leaving without a choice all read it.
        /// </summary>
        private int[] _absoluteOriginal;
        /// <summary>
        /// Paint mode of the main image before this page changed it; OnNavigatedFrom restores it
        /// and clears the field.
        /// </summary>
        private SavedPaintMode _savedPaintMode;
        /// <summary>
        /// Set when the shared setup has run and cleared in OnNavigatingFrom, so the setup runs
        /// again on the next visit.
        /// </summary>
        private bool _navigatedToAndLoadedCodeExecuted;
        /// <summary>
        /// Lets OnNavigatedTo run the shared setup itself when Loaded has already fired, because
        /// Page_Loaded unsubscribes after its first call.
        /// </summary>
        private bool _loadedExecuted;
        /// <summary>
        /// Source and target locations captured when the clone preview starts, as returned by
        /// GetTargetLocation of each frame.
        /// </summary>
        private int _sourceX;
        private int _sourceY;
        private int _destX;
        private int _destY;
        /// <summary>
        /// True while the semi-transparent preview of the whole source is shown over the target.
        /// </summary>
        private bool _clonePreviewStarted;
        /// <summary>
        /// Frame scales recorded in frameFrom_ScaleChanged when the source zoom changes.
        /// </summary>
        private float _startFromScale;
        private float _startToScale;
        private double _widthFrom;
        private double _heightFrom;
        /// <summary>
        /// Set after the source thumbnail and aim rectangle are first sized.
        /// </summary>
        private bool _sourceThumbnailComputed;
        /// <summary>
        /// Size of the target aim rectangle fitted into the 48-unit box, and its offsets that
        /// center it there.
        /// </summary>
        private double _widthTo;
        private double _heightTo;
        private double _startXTo;
        private double _startYTo;
        /// <summary>
        /// PickTarget moves the target point; Clone paints source pixels in; Erase paints with
        /// IsAddingToSelection off; Revert paints the original pixels back; Adjust moves, scales
        /// and rotates the cloned layer; ZoomPan lets one finger pan the target frame.
        /// </summary>
        private enum CopyState { PickTarget, Clone, Erase, Revert, Adjust, ZoomPan }
        /// <summary>
        /// Which mode the layers are prepared for. Once it differs from _currentState, the next
        /// stroke start or touch frame performs the setup for the new mode.
        /// </summary>
        private CopyState _effectiveState = CopyState.Clone;
        /// <summary>
        /// Brush size before this page applied OverrideBrushSize; -1 means there is nothing to
        /// restore.
        /// </summary>
        private int _savedBrushSize = -1;
        /// <summary>
        /// Set when the source zoom changes; the next target scale change or stroke start
        /// recomputes _zoomRatio and clears it.
        /// </summary>
        private bool _invalidateFromToRatio;
        /// <summary>
        /// False while the adjust layer is being dragged, so the delta is recomputed before the
        /// target frame is zoomed or the adjust is committed.
        /// </summary>
        private bool _adjustDeltaCalculated;
        /// <summary>
        /// Adjust scale relative to the target frame scale at the time of the delta calculation
        /// (controller scale divided by frame scale).
        /// </summary>
        private float _adjustDeltaScale;
        /// <summary>
        /// Translation of the adjust layer relative to the frame, in screen units; multiplying by
        /// _oneOverInitialScale converts it to image pixels.
        /// </summary>
        private float _adjustDeltaTx;
        private float _adjustDeltaTy;
        /// <summary>
        /// Reciprocal of the target frame scale when the delta was computed.
        /// </summary>
        private float _oneOverInitialScale;
        /// <summary>
        /// True while SetCopyState sets buttons and switches itself; their handlers return early
        /// instead of calling SetCopyState again.
        /// </summary>
        private bool _isSettingCopyState;
        /// <summary>
        /// Mode selected through the UI.
        /// </summary>
        private CopyState _currentState = CopyState.Clone;
        /// <summary>
        /// Target frame transform captured when entering Adjust; it seeds _controllerTo so the
        /// layer starts exactly over the image.
        /// </summary>
        private float _adjustInitScale;
        private float _adjustInitTx;
        private float _adjustInitTy;
        /// <summary>
        /// Whether the save/discard panel is shown; the back key toggles it.
        /// </summary>
        private bool _isSaveVisible;

        #endregion

        /// <summary>
        /// The source frame occupies the top 320 units and the target frame starts at y 324. The
        /// frames and brush options are wired to the shared brush tool so that the slider and the
        /// tool stay in step.
        /// </summary>
        public CopyPastePage()
        {
            InitializeComponent();
            ctlInitialScreen.UseCurrent += new NotificationHandler(ctlInitialScreen_UseCurrent);
            ctlInitialScreen.OpenOrTakePicture += new NotificationHandler(ctlInitialScreen_OpenOrTakePicture);
            // _controllerTo acts on the same transform used to render imageClonedLayer, so both
            // the adjust gestures and the preview move that element.
            _controllerTo = new TransformController();
            _controllerTo.Transform = this.transform;
            _controllerTo.MaxScale = 20f;
            _controllerTo.Update = new TransformController.UpdateHandler(TransformUpdate);
            // This value matches the y-origin of the FromImage ImageFrame, specified in XAML
            _controllerTo.FrameYOrigin = 324;
            // Initialize the tutorial
            if (!Globals.CopyTipsShown)
            {
                // The tutorial is inserted just before ctlInitialScreen, so the initial screen,
                // added later, draws on top of it; it spans both rows.
                _tutorial = new TutorialClone();
                _tutorial.TutorialCompleted += new CompletedHandler(tutorial_TutorialCompleted);
                Grid.SetRowSpan(_tutorial, 2);
                this.LayoutRoot.Children.Insert(this.LayoutRoot.Children.IndexOf(this.ctlInitialScreen), _tutorial);
            }

            // The source frame starts picking with its target at the center, in normalized
            // coordinates.
            frameFrom.SetMagnifierControlTop(ICON_SIZE_FROM);
            frameFrom.CanPickColor = false;
            frameFrom.CanPickTarget = true;
            frameFrom.FrameHeight = 320;
            frameFrom.StartPickingTargets(new double[] { .5, .5 });
            frameFrom.UpdateTargetPickingOnMove = true;
            frameFrom.ShowTargetCircleForVisibleTargets(false);

            frameTo.Top = 324f;
            // The target frame is 480 units tall minus the border.
            frameTo.FrameHeight = 480 - 4; // The 4 pix margin is for the border
            frameTo.SetZoomControlTop(120 - 4); // The 4 pix margin is for the border
            frameTo.SetMagnifierControlTop(120 - 4); // The 4 pix margin is for the border
            frameTo.UpdateTargetPickingOnMove = true;

            // Allow two-way binding between the tools and UI elements
            switchErase.StateChanged += new StateChangedHandler(switchErase_StateChanged);
            switchAdjust.StateChanged += new StateChangedHandler(switchAdjust_StateChanged);
            // The sliders start from the shared brush tool's values. Hardness is stored as 0..255
            // but the slider uses 0..1, so 191 shows as about 0.75.
            brushOptions.Size = Fantasia.Tools.AvailableTools.OpacityLayerBrush.Size;
            frameTo.BrushAbsoluteSize = (int)Fantasia.Tools.AvailableTools.OpacityLayerBrush.Size;
            brushOptions.SizeValueChanged += new SliderPhone.ValueChangedHandler(brushOptions_SizeValueChanged);
            brushOptions.Opacity = Fantasia.Tools.AvailableTools.OpacityLayerBrush.Opacity;
            brushOptions.OpacityChanged += new SliderPhone.ValueChangedHandler(brushOptions_OpacityChanged);
            brushOptions.Hardness = Fantasia.Tools.AvailableTools.OpacityLayerBrush.Hardness / 255.0;
            brushOptions.HardnessChanged += new SliderPhone.ValueChangedHandler(brushOptions_HardnessChanged);
            // Most setup waits for Loaded because it needs both the page and navigation to be
            // ready.
            Loaded += new RoutedEventHandler(Page_Loaded);
        }

        /// <summary>
        /// Keeps the brush tool size and the frame's displayed brush size equal; the int cast drops
        /// fractions, so 37.8 becomes 37 for the frame.
        /// </summary>
        void brushOptions_SizeValueChanged(SliderPhone sender, double newValue)
        {
            Fantasia.Tools.AvailableTools.OpacityLayerBrush.Size = (float)newValue;
            frameTo.BrushAbsoluteSize = (int)newValue;
        }

        void brushOptions_OpacityChanged(SliderPhone sender, double newValue)
        {
            // The byte cast drops the fractional part of the slider value.
            Fantasia.Tools.AvailableTools.OpacityLayerBrush.Opacity = (byte)newValue;
        }

        void brushOptions_HardnessChanged(SliderPhone sender, double newValue)
        {
            // Maps the slider's 0..1 back to 0..255 with truncation, so 0.5 gives 127.
            Fantasia.Tools.AvailableTools.OpacityLayerBrush.Hardness = (byte)(newValue * 255d);
        }

        void RestartTutorialIfAny()
        {
            // Only present while the tips have not been completed.
            if (_tutorial != null)
                _tutorial.Restart();
        }

        /// <summary>
        /// Records that the tips were shown, so later constructions skip the tutorial, and detaches
        /// it; the null check makes a second call do nothing.
        /// </summary>
        void tutorial_TutorialCompleted()
        {
            if (_tutorial != null)
            {
                Globals.CopyTipsShown = true;
                this.LayoutRoot.Children.Remove(_tutorial);
                _tutorial = null;
            }
        }

        /// <summary>
        /// Callback from _controllerTo with the new layout size and angle; the scale argument is
        /// not applied here.
        /// </summary>
        private void TransformUpdate(double newWidth, double newHeight, double newAngle, float newScale)
        {
            SetBitmapCacheIfNeeded(newWidth, newHeight);

            // width and height - these are stable over each Update, the whole transforms have changed
            // but widths and heights are calculated just once in order to avoid jagging
            this.imageClonedLayer.Width = newWidth;
            this.imageClonedLayer.Height = newHeight;
            // newScale Note: we ignore the new scale, we will force a scale of 1 under certain conditions

            // angle has been changed, so the image transform has changed since it's an atomic rotate transform
            transform.Rotation = newAngle;
        }


        /// <summary>
        /// Caching is used only if both sides are at most 2048, so a 3000 by 1000 layer has none.
        /// CacheMode is assigned only when the state has to change.
        /// </summary>
        private void SetBitmapCacheIfNeeded(double width, double height)
        {
            if (width > 2048 || height > 2048)
            {
                if (this.imageClonedLayer.CacheMode != null)
                {
                    this.imageClonedLayer.CacheMode = null;
                }
            }
            else if (this.imageClonedLayer.CacheMode == null)
            {
                this.imageClonedLayer.CacheMode = _cache;
            }
        }

        private void Undo_Click(object sender, EventArgs e)
        {

        }

        private void Redo_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Folds the strokes painted so far into _clonedLayer. In Clone or Erase, the _updated
        /// pixels are combined with the opacity mask. Any other mode hands only the mask and the
        /// layer pixels to ApplyOpacityEraseToTransparent, and _updated takes no part.
        /// </summary>
        private void UpdateClonedLayer()
        {
            if (_effectiveState == CopyState.Clone || _effectiveState == CopyState.Erase)
                GenericHelper.ApplyOpacityMaskWithTransparency(Globals.MainImage.OpacityMask, _updated.Pixels, _clonedLayer.Pixels, _clonedLayer);
            else
                GenericHelper.ApplyOpacityEraseToTransparent(Globals.MainImage.OpacityMask, _clonedLayer.Pixels);

            // Makes the displayed bitmap pick up the changed pixel array.
            _clonedLayer.Bitmap.Invalidate();
        }

        /// <summary>
        /// Triggered via mouse or via keyboard accessibility, this takes care of switching state if needed, or 
        /// just one state or other when in accessibility mode (keyboard)
        /// </summary>
        private void btnPick_Checked(object sender, RoutedEventArgs e)
        {
            // The switches are turned off before the guard, so only one mode control stays active
            // even when SetCopyState checks this button itself.
            if (switchErase != null)
                switchErase.State = SwitchState.Off;
            if (switchAdjust != null)
                switchAdjust.State = SwitchState.Off;

            // When SetCopyState is the caller, the state is already set.
            if (_isSettingCopyState)
                return;

            SetCopyState(CopyState.PickTarget);
        }

        /// <summary>
        /// Triggered via mouse or via keyboard accessibility, this takes care of switching state if needed, or 
        /// just one state or other when in accessibility mode (keyboard)
        /// </summary>
        private void btnClone_Checked(object sender, RoutedEventArgs e)
        {
            // Same exclusivity rule as btnPick_Checked.
            if (switchErase != null)
                switchErase.State = SwitchState.Off;
            if (switchAdjust != null)
                switchAdjust.State = SwitchState.Off;

            if (_isSettingCopyState)
                return;

            SetCopyState(CopyState.Clone);
        }

        /// <summary>
        /// Option1 selects Adjust and any other non-off value selects ZoomPan. Switching to Off
        /// changes only the other controls, never the state.
        /// </summary>
        void switchAdjust_StateChanged(SwitchState newState)
        {
            if (newState != SwitchState.Off)
            {
                btnPick.IsChecked = false;
                btnClone.IsChecked = false;
                switchErase.State = SwitchState.Off;
            }

            if (_isSettingCopyState)
                return;

            if (newState == SwitchState.Off)
                return;

            if (newState == SwitchState.Option1)
                SetCopyState(CopyState.Adjust);
            else
                SetCopyState(CopyState.ZoomPan);
        }

        /// <summary>
        /// Option1 selects Revert and any other non-off value selects Erase; Off leaves the state
        /// unchanged.
        /// </summary>
        void switchErase_StateChanged(SwitchState newState)
        {
            if (newState != SwitchState.Off)
            {
                btnPick.IsChecked = false;
                btnClone.IsChecked = false;
                switchAdjust.State = SwitchState.Off;
            }

            if (_isSettingCopyState)
                return;

            if (newState == SwitchState.Off)
                return;

            if (newState == SwitchState.Option1)
                SetCopyState(CopyState.Revert);
            else
                SetCopyState(CopyState.Erase);
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the brush options panel.
            ShowSettings(!_isShowingSettings);
        }

        void ShowSettings(bool showSettings)
        {
            // Repeated requests for the current visibility do nothing.
            if (showSettings == _isShowingSettings)
                return;

            _isShowingSettings = showSettings;
            if (_isShowingSettings)
            {
                this.brushOptions.Visibility = Visibility.Visible;
                this.btnClone.Focus();
            }
            else
                this.brushOptions.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Uses the current picture as the source. It passes through the same setup as a picked
        /// photo, so the target starts at the center and picking is re-armed.
        /// </summary>
        void ctlInitialScreen_UseCurrent()
        {
            ctlInitialScreen.Visibility = Visibility.Collapsed;
            // We must clone since the main image will have been updated by the background
            // erase when the bitmap was captured
            SetFromBitmap(((SilverlightBitmap)Globals.MainImage.CommitSurface.Clone()).Bitmap);
            RestartTutorialIfAny();
        }

        /// <summary>
        /// Hides the initial screen and opens the photo chooser with the camera option; the result
        /// arrives through PhotoChooserTask_Completed.
        /// </summary>
        void ctlInitialScreen_OpenOrTakePicture()
        {
            ctlInitialScreen.Visibility = Visibility.Collapsed;
            PhotoChooserTask photoTask = new PhotoChooserTask();
            photoTask.Completed += new EventHandler<PhotoResult>(PhotoChooserTask_Completed);
            photoTask.ShowCamera = true;
            try
            {
                // The start time lets the completion handler tell an instant cancel from a user
                // cancel.
                _photoChooserStarted = DateTime.Now;
                // An InvalidOperationException from Show is caught and ignored.
                photoTask.Show();
            }
            catch (InvalidOperationException)
            {
                // Zune is running
            }
        }

        void PhotoChooserTask_Completed(object sender, PhotoResult e)
        {
            // On an error the initial screen is shown again; an InvalidOperationException also
            // gets an explanatory message.
            if (e.Error != null)
            {
                ctlInitialScreen.Visibility = Visibility.Visible;
                if (e.Error is InvalidOperationException)
                {
                    MessageBox.Show("The Zune software is running and prevents opening pictures. Please close Zune or disconnect the phone from your computer and try again.", "Information", MessageBoxButton.OK);
                }
            }
            else
            {
                if (e.TaskResult == TaskResult.OK)
                {

                    // The chosen stream is decoded and then disposed by the using block.
                    using (Stream s = e.ChosenPhoto)
                    {
                        SetFromImageSource(s);
                    }
                    RestartTutorialIfAny();
                }
                else
                {
                    ctlInitialScreen.Visibility = Visibility.Visible;
                    // Any cancel or other non-OK result brings the initial screen back. A cancel
                    // within one second of Show is treated as the blocked case and shows the same
                    // message.
                    if (e.TaskResult == TaskResult.Cancel)
                    {
                        if (DateTime.Now - _photoChooserStarted < TimeSpan.FromSeconds(1))
                        {
                            ctlInitialScreen.Visibility = Visibility.Visible;
                            MessageBox.Show("The Zune software is running and prevents opening pictures. Please close Zune or disconnect the phone from your computer and try again.", "Information", MessageBoxButton.OK);
                        }
                    }
                }
            }
        }

        private void SetFromImageSource(Stream source)
        {
            // The decoded photo is not kept in _bitmap: that field tells which bitmap the clone
            // layer shows, and holding the photo there made SetCloneLayerBitmap skip the preview.
            SetFromBitmap(Globals.DecodeImage(source));
        }

        /// <summary>
        /// Wraps the bitmap in an ImageData with undo disabled and a zero undo budget, shows it
        /// filling the source frame, and refreshes _zoomRatio. It then runs a finished target pick
        /// at the center, which also stops any preview and sizes the thumbnail if needed. Finally
        /// it re-arms picking so a tap chooses a new source point.
        /// </summary>
        private void SetFromBitmap(WriteableBitmap bitmap)
        {
            _sourceImage = new ImageData(bitmap, true /* don't copyto original, we need it original!*/);
            _sourceImage.SuspendUndo = true;
            _sourceImage.SetUndoSizeMb(0);
            frameFrom.SetImage(_sourceImage);

            // Fill changes the source frame scale, so the ratio must be read after it.
            frameFrom.Fill();

            _zoomRatio = frameFrom.GetScale() / frameTo.GetScale();

            // Next line restarts the default cloning source at the center of the From image with default
            // state
            frameFrom_TargetSelected(false, 1, 0, new double[] { .5, .5 });

            // Restart picking from user, so that tapping on the _sourceImage selects a different 
            // cloning source
            frameFrom.StartPickingTarget();
        }

        /// <summary>
        /// Shows a bitmap as the movable clone layer, or hides the layer for null. The early return
        /// makes repeated calls with the same bitmap free. The controller gets the bitmap size,
        /// clamped to at least 1 so a 0 by 0 bitmap counts as 1 by 1.
        /// </summary>
        private void SetCloneLayerBitmap(WriteableBitmap bitmap)
        {
            if (_bitmap == bitmap)
                return;

            if (bitmap == null)
            {
                this.panelClone.Visibility = Visibility.Collapsed;
                _bitmap = null;
                // Dropping the cache and source releases the rendered copy when the layer is
                // hidden.
                this.imageClonedLayer.CacheMode = null;
                this.imageClonedLayer.Source = null;
            }
            else
            {
                _bitmap = bitmap;
                _controllerTo.BitmapOrigWidth = _bitmap.PixelWidth;
                _controllerTo.BitmapOrigHeight = _bitmap.PixelHeight;
                if (_controllerTo.BitmapOrigWidth <= 0)
                    _controllerTo.BitmapOrigWidth = 1;
                if (_controllerTo.BitmapOrigHeight <= 0)
                    _controllerTo.BitmapOrigHeight = 1;
                this.imageClonedLayer.Source = _bitmap;
                this.panelClone.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Overload matching RecalcHandler so SetOpacityMaskPaintingMode can call back; the image
        /// argument is not used.
        /// </summary>
        private void RecalcBrush(ImageData image)
        {
            RecalcBrush();
        }

        /// <summary>
        /// Takes the shared Effect bitmap as _updated and puts the main image into opacity-mask
        /// painting mode against its pixels. It registers itself again as the recalc callback, then
        /// builds _baseLayer with _updated's size over the returned mask pixels.
        /// </summary>
        private void RecalcBrush()
        {
            _updated = Globals.Bitmaps.Effect;

            SilverlightBitmap mask = Globals.MainImage.SetOpacityMaskPaintingMode(_updated.Pixels, 0, null, new ImageData.RecalcHandler(RecalcBrush), true);
            _baseLayer = new SilverlightBitmap(_updated.Width, _updated.Height, mask.Pixels, false);
        }

        /// <summary>
        /// Unsubscribes so this runs once per page instance; if navigation already ran without the
        /// setup, the setup happens now.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Page_Loaded;
            _loadedExecuted = true;
            if (!_navigatedToAndLoadedCodeExecuted)
            {
                OnNavigatedToAndLoaded();
            }
        }

        /// <summary>
        /// Draws largeImage into resizedBitmap through a temporary Image with Uniform stretch,
        /// which keeps the aspect ratio; the Image source is cleared afterwards.
        /// </summary>
        private static void ResizeImage(BitmapSource largeImage, WriteableBitmap resizedBitmap, int newWidth, int newHeight)
        {
            Image source = new Image() { Width = newWidth, Height = newHeight, Stretch = Stretch.Uniform, Source = largeImage };

            resizedBitmap.Render(source, null);
            resizedBitmap.Invalidate();
            source.Source = null;
            source = null;
        }

        /// <summary>
        /// Shared setup, run once both navigation and Loaded have happened. The original pixels are
        /// snapshotted before RecalcBrush switches the paint mode, and the brush size is overridden
        /// after being saved. Both frames are set up with the source target remembered and the
        /// target starting at (0.4, 0.6). The page starts in PickTarget with the opacity brush, and
        /// opacity tracking runs with no undo.
        /// </summary>
        private void OnNavigatedToAndLoaded()
        {
            _navigatedToAndLoadedCodeExecuted = true;

            // We didn't commit the bitmap, we can't be sure the process wasn't tombstoned while
            // picking bitmap
            Globals.MainImage.CommitIfNeeded();

            Globals.MainImage.SuspendUndo = true;
            _savedPaintMode = Globals.MainImage.GetPaintMode();

            // Snapshot taken after CommitIfNeeded, so it includes any pending edit; revert,
            // discard and leaving without a choice all go back to it.
            _absoluteOriginal = Globals.MainImage.CommitSurface.CloneData();

            RecalcBrush();

            // Restored in OnNavigatingFrom when greater than zero.
            _savedBrushSize = (int)Fantasia.Tools.AvailableTools.OpacityLayerBrush.Size;
            brushOptions.Size = OverrideBrushSize;
            frameFrom.SetImage(_sourceImage);

            frameFrom.Fill();
            frameFrom.TargetsSelected += new TargetSelectedHandler(frameFrom_TargetSelected);
            frameFrom.ScaleChanged = new ScaleChangedHandler(frameFrom_ScaleChanged);

            frameFrom.PinchStarted = new NotificationHandler(frameFrom_PinchStarted);
            frameFrom.PinchCompleted = new NotificationHandler(frameFrom_PinchCompleted);

            frameTo.SetImage(Globals.MainImage);
            // Empty layer with the main image dimensions; strokes fill it through
            // UpdateClonedLayer.
            _clonedLayer = Globals.MainImage.CommitSurface.CloneDimensionsOnly();

            ResizeImage(Globals.MainImage.CommitSurface.Bitmap, _bitmapThumbTo, _bitmapThumbTo.PixelWidth, _bitmapThumbTo.PixelHeight);
            imageAimToThumbnail.Source = _bitmapThumbTo;

            frameTo.Fill();

            frameTo.CanPickColor = false;
            frameTo.CanPickTarget = true;
            frameTo.StartPickingTargets(new double[] { 0.4, 0.6 });
            frameTo.TargetsSelected += new TargetSelectedHandler(frameTo_TargetSelected);
            frameTo.ScaleChanged = new ScaleChangedHandler(frameTo_ScaleChanged);

            // Both frames were just filled, so the ratio must be recomputed from their new scales.
            _zoomRatio = frameFrom.GetScale() / frameTo.GetScale();

            // Checking this button goes through btnPick_Checked, which switches the state to
            // PickTarget because the initial state is Clone.
            btnPick.IsChecked = true;
            frameTo.CurrentTool = Fantasia.Tools.AvailableTools.OpacityLayerBrush;
            Globals.MainImage.StartOpacityTrackingAndSetUndoLimit(0 /* To avoid entering undo */);

            // Every stroke on the target frame now prepares its layers before painting.
            frameTo.StartPaint += new NotificationHandler(OpacityLayerBrush_StartPaint);
        }

        /// <summary>
        /// Places the whole source bitmap over the target so the source target point sits on the
        /// target point. The source point is scaled by _zoomRatio into target image pixels, and
        /// subtracting it from the target point gives the source origin, which PointToFrame turns
        /// into frame coordinates. For example, source (100, 50) with ratio 2 and target (400, 300)
        /// puts the origin at (200, 200) before conversion.
        /// </summary>
        private void UpdateCloneLayerTransformWhenPreviewingFromImage()
        {
            float newScale = frameFrom.GetScale();
            _zoomRatio = newScale / frameTo.GetScale();
            // The layer is drawn at the source frame's scale so it matches what the user sees on
            // top.
            transform.ScaleX = transform.ScaleY = newScale;
            int newTranslateX = (int)(_sourceX * _zoomRatio);
            int newTranslateY = (int)(_sourceY * _zoomRatio);
            // Convert _sourceX and _destX to the coordinate system of _cloneLayerTransform and _destX

            frameTo.PointToFrame(
                _destX - newTranslateX,
                _destY - newTranslateY,
                out newTranslateX,
                out newTranslateY
                );
            transform.TranslateX = newTranslateX;
            transform.TranslateY = newTranslateY;
        }

        void frameFrom_PinchStarted()
        {
            // Pinching the source shows the alignment preview for the length of the pinch.
            StartClonePreviewIfNeeded();
        }

        void frameFrom_PinchCompleted()
        {
            StopClonePreviewIfNeeded();
        }

        private void StartClonePreviewIfNeeded()
        {
            // Previews happen only outside Adjust and ZoomPan, and only once until stopped. A
            // pending adjust is committed first because the preview reuses imageClonedLayer and
            // its transform.
            if (_currentState != CopyState.Adjust && _currentState != CopyState.ZoomPan && !_clonePreviewStarted)
            {
                CommitAdjustIfNeeded();

                frameFrom.GetTargetLocation(out _sourceX, out _sourceY);
                frameTo.GetTargetLocation(out _destX, out _destY);
                // Semi-transparent so the target stays visible under the source.
                panelClone.Opacity = 0.6;
                SetCloneLayerBitmap(_sourceImage.CommitSurface.Bitmap);
                imageClonedLayer.RenderTransformOrigin = _zero;
                // Clears the controller's transform before the preview sets its own translation
                // and scale.
                _controllerTo.SetTransform(1, 0, 0, 0);
                UpdateCloneLayerTransformWhenPreviewingFromImage();
                _clonePreviewStarted = true;
            }
        }

        /// <summary>
        /// Reverses StartClonePreviewIfNeeded: hides the layer, resets the scale and the center
        /// origin, and restores full opacity.
        /// </summary>
        private void StopClonePreviewIfNeeded()
        {
            if (_currentState != CopyState.Adjust && _currentState != CopyState.ZoomPan && _clonePreviewStarted)
            {
                SetCloneLayerBitmap(null);
                transform.ScaleX = transform.ScaleY = 1;
                imageClonedLayer.RenderTransformOrigin = _zeroPointFive;
                panelClone.Opacity = 1;
                _clonePreviewStarted = false;
            }
        }

        void frameFrom_ScaleChanged(float newScale)
        {
            // Keeps a running preview aligned while the source zoom changes.
            if (_currentState != CopyState.Adjust && _currentState != CopyState.ZoomPan && _clonePreviewStarted)
            {
                UpdateCloneLayerTransformWhenPreviewingFromImage();
            }

            // Mark ratio to update in next PaintStart
            _startFromScale = newScale;
            _startToScale = frameTo.GetScale();
            _zoomRatio = newScale / _startToScale;
            _invalidateFromToRatio = true;
        }

        void frameTo_ScaleChanged(float newScale)
        {
            // Mark ratio to update in next PaintStart
            if (_invalidateFromToRatio)
            {
                _zoomRatio = frameFrom.GetScale() / frameTo.GetScale();
                _invalidateFromToRatio = false;
            }
        }

        /// <summary>
        /// Handles source target moves: while dragging, the preview follows the finger; when the
        /// drag ends, the preview is removed. It then commits any adjust and rebuilds the clone
        /// layer, sizes the source thumbnail the first time, and moves the aim marker.
        /// </summary>
        void frameFrom_TargetSelected(bool isInProgress, int targetCount, int targetIndexOrNegative, double[] targetsDontModify)
        {
            if (isInProgress)
            {
                StartClonePreviewIfNeeded();
                if (_clonePreviewStarted)
                {
                    frameFrom.GetTargetLocation(out _sourceX, out _sourceY);
                    UpdateCloneLayerTransformWhenPreviewingFromImage();
                }
            }
            else
            {
                StopClonePreviewIfNeeded();
            }

            // Last pick might have left this in an invalid state
            CommitAdjustIfNeeded();
            if (!_cloneLayerIsValid)
            {
                UpdateClonedLayer();
                _cloneLayerIsValid = true;
            }

            // PickTarget never equals a painting mode, so the next stroke start always re-renders
            // the layers from the new source point.
            _effectiveState = CopyState.PickTarget;

            // Show only if there is a change
            if (!_sourceThumbnailComputed)
            {
                int sourceWidth = _sourceImage.CommitSurface.Width;
                int sourceHeight = _sourceImage.CommitSurface.Height;
                _heightFrom = ICON_SIZE_FROM;
                // Keeps the source aspect with a fixed height of 36 in integer math; an 800 by 600
                // source gives a width of 48.
                _widthFrom = sourceWidth * ICON_SIZE_FROM / sourceHeight;
                rectAimFrom.Width = _widthFrom;
                rectAimFrom.Height = _heightFrom;

                int scaleFactor = Globals.ScaleFactorMul100;
                // Pixel size of the thumbnail, so a width of 48 at a factor of 150 gives 72.
                int thumbnailWidth = (int)(_widthFrom * scaleFactor * 0.01);
                int thumbnailHeight = (int)(_heightFrom * scaleFactor * 0.01);
                _bitmapThumbFrom = new WriteableBitmap(thumbnailWidth, thumbnailHeight);
                Image source = new Image() { Width = thumbnailWidth, Height = thumbnailHeight, Stretch = Stretch.Uniform, Source = _sourceImage.CommitSurface.Bitmap };

                _bitmapThumbFrom.Render(source, null);
                _bitmapThumbFrom.Invalidate();
                source.Source = null;
                source = null;
                imageAimFromThumbnail.Width = _widthFrom;
                imageAimFromThumbnail.Height = _heightFrom;
                imageAimFromThumbnail.Source = _bitmapThumbFrom;
                _sourceThumbnailComputed = true;
            }

            if (isInProgress)
            {
                // The flip button is hidden while the target is dragged and shown again when the
                // drag ends.
                if (btnFlip.Visibility != Visibility.Collapsed)
                    btnFlip.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnFlip.Visibility = Visibility.Visible;
            }

            // The normalized target times the thumbnail size places the marker, so (0.5, 0.5) on a
            // 48 by 36 thumbnail gives (24, 18).
            double deltaFromX = _widthFrom * targetsDontModify[0];
            double deltaFromY = _heightFrom * targetsDontModify[1];
            transAimFrom.X = deltaFromX;
            transAimFrom.Y = deltaFromY;
        }

        /// <summary>
        /// Handles target moves on the main image: commits any adjust and rebuilds the clone layer,
        /// then marks the layers for re-preparation. It sizes the target aim box the first time and
        /// places its marker.
        /// </summary>
        void frameTo_TargetSelected(bool isInProgress, int targetCount, int targetIndexOrNegative, double[] targetsDontModify)
        {
            // Last pick might have left this in an invalid state
            CommitAdjustIfNeeded();
            if (!_cloneLayerIsValid)
            {
                UpdateClonedLayer();
                _cloneLayerIsValid = true;
            }

            _effectiveState = CopyState.PickTarget;

            // Show only if there is a change
            if (panelAimTo.Visibility == Visibility.Collapsed)
            {
                // The target aim box is laid out on the first call, while panelAimTo is still
                // collapsed.
                this.imageAimTo.Visibility = Visibility.Collapsed;


                int trgImgWidth = Globals.MainImage.Width;
                int trgImgHeight = Globals.MainImage.Height;
                // Fits the longer side to 48 in integer math, so 1200 by 800 gives 48 by 32.
                if (trgImgWidth > trgImgHeight)
                {
                    _widthTo = ICON_SIZE_CLONE_CURRENT_IMAGE;
                    _heightTo = trgImgHeight * ICON_SIZE_CLONE_CURRENT_IMAGE / trgImgWidth;
                }
                else
                {
                    _heightTo = ICON_SIZE_CLONE_CURRENT_IMAGE;
                    _widthTo = trgImgWidth * ICON_SIZE_CLONE_CURRENT_IMAGE / trgImgHeight;
                }

                // Centers the rectangle in the 48-unit box, so a height of 32 gives a vertical
                // offset of 8.
                _startXTo = (ICON_SIZE_CLONE_CURRENT_IMAGE - _widthTo) * 0.5;
                _startYTo = (ICON_SIZE_CLONE_CURRENT_IMAGE - _heightTo) * 0.5;
                rectAimTo.Width = _widthTo;
                rectAimTo.Height = _heightTo;
                rectAimTo.Margin = new Thickness(_startXTo, _startYTo, 0, 0);

                panelAimTo.Visibility = Visibility.Visible;
            }

            double deltaToX = _widthTo * targetsDontModify[0];
            double deltaToY = _heightTo * targetsDontModify[1];
            // The marker position adds the centering offset to the normalized target scaled by the
            // rectangle size.
            transAimTo.X = _startXTo + deltaToX;
            transAimTo.Y = _startYTo + deltaToY;
        }

        /// <summary>
        /// Runs at the start of each stroke on the target frame. If the layers are already prepared
        /// for the current mode, it only marks the clone layer as stale; Clone and Erase count as
        /// the same because both reveal the same _updated pixels. A Clone whose ratio went stale
        /// falls through and re-renders. Otherwise it commits any adjust and folds the previous
        /// strokes into the clone layer before preparing new layers.
        /// </summary>
        void OpacityLayerBrush_StartPaint()
        {
            Fantasia.Tools.AvailableTools.OpacityLayerBrush.UpdateBrushesForScaleChangeIfNeeded();

            if (_effectiveState == _currentState ||
                (_effectiveState == CopyState.Clone && _currentState == CopyState.Erase) ||
                (_effectiveState == CopyState.Erase && _currentState == CopyState.Clone))
            {
                // A source zoom change makes the rendered source the wrong size, so the layers are
                // prepared again below.
                if (_effectiveState == CopyState.Clone && _invalidateFromToRatio)
                {
                    _zoomRatio = frameFrom.GetScale() / frameTo.GetScale();
                    _invalidateFromToRatio = false;
                }
                else
                {
                    // Avoid repeating operation on same tool
                    _cloneLayerIsValid = false;
                    return;
                }
            }

            CommitAdjustIfNeeded();
            if (!_cloneLayerIsValid)
            {
                UpdateClonedLayer();
                // No need to set to false, we will do it after on this method
            }

            // The new stroke will change the mask, so the clone layer becomes stale again.
            _cloneLayerIsValid = false;
            _effectiveState = _currentState;

            // Update ratio if needed (when only target picking changed)
            if (_invalidateFromToRatio)
            {
                _zoomRatio = frameFrom.GetScale() / frameTo.GetScale();
                _invalidateFromToRatio = false;
            }

            int sourceX, sourceY;
            frameFrom.GetTargetLocation(out sourceX, out sourceY);
            int destX, destY;
            frameTo.GetTargetLocation(out destX, out destY);
            // Any mode other than Clone or Erase prepares a revert layer.
            if (_currentState == CopyState.Clone || _currentState == CopyState.Erase)
                StartNewClone(sourceX, sourceY, destX, destY);
            else
                StartNewRevert();
        }

        /// <summary>
        /// Prepares a clone stroke inside the main image's change bracket. The current pixels
        /// become the baseline, the source is rendered into _updated, and the mask is cleared so
        /// nothing shows until the brush paints. BlockCopy counts bytes and each pixel is a 4-byte
        /// int, so the shift turns 1000 pixels into 4000 bytes.
        /// </summary>
        private void StartNewClone(int sourceX, int sourceY, int destX, int destY)
        {
            Globals.MainImage.BeginOriginalUpdatedLayersAndMaskChange();

            // In the clone state, the baseline to work from is always the current state on _mainImage
            Buffer.BlockCopy(Globals.MainImage.CommitSurface.Pixels, 0, _baseLayer.Pixels, 0, _baseLayer.Pixels.Length << 2 /* bytes to copy*/);

            CalculateUpdatedLayer(sourceX, sourceY, destX, destY);

            // Clear all opacity, since we haven't drawn it yet
            DrawingHelper.Fill(Globals.MainImage.OpacityMask, 0);

            Globals.MainImage.EndOriginalUpdatedLayersAndMaskChange();
        }

        /// <summary>
        /// Same preparation as StartNewClone, except that _updated receives the original snapshot,
        /// so painting brings back the pixels from before the page opened.
        /// </summary>
        private void StartNewRevert()
        {
            Globals.MainImage.BeginOriginalUpdatedLayersAndMaskChange();

            // In the revert state, the baseline to work from is always the current state on _mainImage
            Buffer.BlockCopy(Globals.MainImage.CommitSurface.Pixels, 0, _baseLayer.Pixels, 0, _baseLayer.Pixels.Length << 2 /* bytes to copy*/);
            // Also, revert is allowed to tinker with the original main image pixels, which is unique to this mode

            // Reset original
            Buffer.BlockCopy(_absoluteOriginal, 0, _updated.Pixels, 0, _updated.Pixels.Length << 2 /* bytes to copy from _absoluteOriginal to _updated*/);

            // Clear all opacity, since we haven't drawn it yet
            DrawingHelper.Fill(Globals.MainImage.OpacityMask, 0);

            Globals.MainImage.EndOriginalUpdatedLayersAndMaskChange();
        }

        /// <summary>
        /// Begins an adjust. The strokes are first folded into _clonedLayer, which is shown as the
        /// movable layer, and the main image is reset to the original so the cloned pixels exist
        /// only in that layer. The rotation is then reset and the controller refreshed. The commit
        /// flag makes a later CommitAdjustIfNeeded draw the layer back.
        /// </summary>
        private void StartNewAdjust()
        {
            if (!_cloneLayerIsValid)
            {
                UpdateClonedLayer();
                _cloneLayerIsValid = true;
            }

            // We can move the current picture
            SetCloneLayerBitmap(_clonedLayer.Bitmap);

            // Reset original
            Buffer.BlockCopy(_absoluteOriginal, 0, Globals.MainImage.CommitSurface.Pixels, 0, Globals.MainImage.CommitSurface.Pixels.Length << 2 /* count is not in bytes*/);
            // Invalidates the main bitmap so the reset pixels show.
            Globals.MainImage.CommitSurface.Bitmap.Invalidate();

            // Reset transforms
            transform.Rotation = 0;
            _controllerTo.UpdateObject();

            _needToCommitAdjust = true;
        }

        /// <summary>
        /// Bakes the adjusted layer into the image. It clears _updated, renders _clonedLayer into
        /// it with the adjust rotation about the layer center, the relative scale and the
        /// translation in image pixels, then copies the result back into _clonedLayer. Finally it
        /// draws _updated over the main image, which holds the original pixels since
        /// StartNewAdjust. For example, a frame scale of 0.5 with a controller scale of 1 and a
        /// drag of 40 gives a scale of 2 and a shift of 80 pixels.
        /// </summary>
        private void CommitAdjustIfNeeded()
        {
            if (!_needToCommitAdjust)
                return;

            _needToCommitAdjust = false;
            SetCloneLayerBitmap(null);
            Image source = new Image();
            source.Source = _clonedLayer.Bitmap;

            DrawingHelper.Fill(_updated, 0); // We already stored _clonedLayer, so just clear _updated
            // The delta may already be fixed by Touch_FrameReported when the frame was zoomed
            // after dragging.
            if (!_adjustDeltaCalculated)
            {
                CalculateAdjustDelta();
            }

            float fromScale, fromTx, fromTy;
            frameTo.GetInverseTransformValues(out fromScale, out fromTx, out fromTy);

            float scale, tx, ty;
            _controllerTo.GetTransformValues(out scale, out tx, out ty);

            TransformGroup toNormalTransform = new TransformGroup();

            double pivotX = _clonedLayer.Width * 0.5;
            double pivotY = _clonedLayer.Height * 0.5;
            RotateTransform rotate = new RotateTransform() { Angle = transform.Rotation, CenterX = pivotX, CenterY = pivotY };

            ScaleTransform scaleTransform = new ScaleTransform()
            {
                ScaleX = _adjustDeltaScale,
                ScaleY = _adjustDeltaScale,
                CenterX = 0,
                CenterY = 0
            };
            TranslateTransform translate = new TranslateTransform() { X = _adjustDeltaTx * _oneOverInitialScale, Y = _adjustDeltaTy * _oneOverInitialScale };
            // By inverting, we will render the image on the updated bitmap so that it looks like it 
            // looks on the screen
            toNormalTransform.Children.Add(rotate);
            toNormalTransform.Children.Add(scaleTransform);
            toNormalTransform.Children.Add(translate);

            _updated.Bitmap.Render(source, toNormalTransform);
            _updated.Bitmap.Invalidate();

            Array.Copy(_updated.Pixels, 0, _clonedLayer.Pixels, 0, _updated.Pixels.Length);

            source.Source = _updated.Bitmap;
            Globals.MainImage.CommitSurface.Bitmap.Render(source, null);
            Globals.MainImage.CommitSurface.Bitmap.Invalidate();
        }

        /// <summary>
        /// Renders the whole source into a cleared _updated, scaled by _zoomRatio and shifted so
        /// the source point lands on the target point. For example, ratio 1.5, source (200, 100)
        /// and target (500, 400) scale the point to (300, 150) and translate by (200, 250).
        /// </summary>
        private void CalculateUpdatedLayer(int sourceX, int sourceY, int destX, int destY)
        {
            // Clear destination
            Array.Clear(_updated.Pixels, 0, _updated.Pixels.Length);

            // We might have a different resolution here since it might come from a picture
            Image source = new Image();
            source.Source = _sourceImage.CommitSurface.Bitmap;

            CompositeTransform transform = new CompositeTransform();

            transform.ScaleX = transform.ScaleY = _zoomRatio;
            sourceX = (int)(sourceX * _zoomRatio);
            sourceY = (int)(sourceY * _zoomRatio);
            transform.TranslateX = destX - sourceX;
            transform.TranslateY = destY - sourceY;

            _updated.Bitmap.Render(source, transform);
            _updated.Bitmap.Invalidate();
            source.Source = null;
            source = null;
            transform = null;
        }

        /// <summary>
        /// A return from fast app switching keeps every state. Otherwise it resets the save choice,
        /// releases images, and runs the shared setup if Loaded already fired. It then creates the
        /// bitmap cache and starts receiving pinch gestures and raw touch frames.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (Globals.GetIsFastAppSwitchingAndReset())
                return; // We didn't navigate away, don't set initial state (might lose changes otherwise)

            _saveChanges = null;
            Globals.ReleaseImages();
            if (!_navigatedToAndLoadedCodeExecuted && _loadedExecuted)
            {
                OnNavigatedToAndLoaded();
            }

            base.OnNavigatedTo(e);
            // Allocated on first navigation to page and not released onNavigated from
            _cache = new BitmapCache();

            // Only pinch gestures are enabled; Touch_FrameReported passes them to the frame or
            // controller.
            TouchPanel.EnabledGestures = Microsoft.Xna.Framework.Input.Touch.GestureType.Pinch | Microsoft.Xna.Framework.Input.Touch.GestureType.PinchComplete;
            System.Windows.Input.Touch.FrameReported += new System.Windows.Input.TouchFrameEventHandler(Touch_FrameReported);
        }

        /// <summary>
        /// Skipped for fast app switching. Otherwise it re-enables undo, lets the setup run on the
        /// next visit, restores the brush size, and stops gestures and every handler attached in
        /// the setup. Leaving without save or discard hands the original pixels and OpacityLayer
        /// mode back through Globals.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (Globals.IsFastAppSwitchingUri(e.Uri))
                return; // We won't navigate away, so don't kill resources

            Globals.MainImage.SuspendUndo = false;
            _navigatedToAndLoadedCodeExecuted = false;

            if (_savedBrushSize > 0)
            {
                Fantasia.Tools.AvailableTools.OpacityLayerBrush.Size = _savedBrushSize;
                _savedBrushSize = -1;
            }

            base.OnNavigatingFrom(e);
            TouchPanel.EnabledGestures = Microsoft.Xna.Framework.Input.Touch.GestureType.None;
            // Removing a newly created delegate still works because delegate equality compares
            // target and method.
            System.Windows.Input.Touch.FrameReported -= new System.Windows.Input.TouchFrameEventHandler(Touch_FrameReported);
            frameFrom.TargetsSelected -= new TargetSelectedHandler(frameFrom_TargetSelected);
            frameFrom.ScaleChanged = null;
            frameFrom.PinchStarted = null;
            frameFrom.PinchCompleted = null;
            frameTo.TargetsSelected -= new TargetSelectedHandler(frameTo_TargetSelected);
            frameTo.StartPaint -= new NotificationHandler(OpacityLayerBrush_StartPaint);
            frameTo.ScaleChanged = null;
            if (!_saveChanges.HasValue)
            {
                // Restore pixels if not saving, or TPP won't be able to reset the pixels
                Globals.SaveMode = PaintMode.OpacityLayer;
                Globals.SavePixelsIfAny = _absoluteOriginal;
            }
        }

        /// <summary>
        /// Skipped for fast app switching. Otherwise it detaches the images, stops opacity
        /// tracking, restores the saved paint mode, and drops the large buffers before forcing a
        /// collection so the memory is reclaimed.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (Globals.IsFastAppSwitchingUri(e.Uri))
                return; // We haven't navigated away, so don't wipe out everything

            base.OnNavigatedFrom(e);
            // Release all images to save memory (we will re-allocate on next visit)
            frameFrom.SetImage(null);
            frameTo.SetImage(null);
            Globals.MainImage.StopOpacityTrackingWhenUndoWasSuspended();
            if (_savedPaintMode != null)
            {
                Globals.MainImage.SetPaintMode(_savedPaintMode);
                _savedPaintMode = null;
            }
            this.imageClonedLayer.CacheMode = null;
            this.imageClonedLayer.Source = null;
            _clonedLayer = null;
            _absoluteOriginal = null;
            _updated = null;
            _cache = null;
            _bitmap = null;
            GC.Collect();
        }

        /// <summary>
        /// Routes each touch frame. In the top region the source frame handles the gestures. In
        /// Adjust the first frame starts the adjust and later frames move the layer through
        /// _controllerTo. In other modes the frame zooms or pans, and a pending adjust layer is
        /// kept locked to the image by recomposing its transform from the frame's one.
        /// </summary>
        void Touch_FrameReported(object sender, System.Windows.Input.TouchFrameEventArgs e)
        {
            if (_isInTopRegion)
            {
                frameFrom.ProcessTouchGestures();
            }
            else
            {
                if (_currentState == CopyState.Adjust)
                {
                    // Dragging changes the layer, so the stored delta is stale until recomputed.
                    _adjustDeltaCalculated = false;
                    if (_effectiveState != CopyState.Adjust)
                    {
                        StartNewAdjust();
                        _effectiveState = CopyState.Adjust;
                    }
                    _controllerTo.ProcessTouchGestures();
                }
                else
                {
                    // Save adjusting if there is an adjust commit pending and we are drawing instead of adjusting
                    if (_effectiveState == CopyState.Adjust && !_adjustDeltaCalculated)
                    {
                        // Fixes the delta once, before the frame moves, so it measures the layer
                        // against the image rather than the screen.
                        CalculateAdjustDelta();
                    }
                    frameTo.ProcessTouchGestures();

                    if (_effectiveState == CopyState.Adjust)
                    {
                        float scale, tx, ty;
                        frameTo.GetTransformValues(out scale, out tx, out ty);
                        // The composed layer transform is the frame transform followed by the
                        // delta. With a frame scale of 2, an initial scale of 0.5 and a delta
                        // scale of 2, the layer scale is 4, and a delta shift of 40 adds 160 to
                        // the frame's offset.
                        float invertedScaleForTranslations = scale * _oneOverInitialScale;
                        _controllerTo.SetTransform(
                            scale * _adjustDeltaScale,
                            tx + (_adjustDeltaTx * invertedScaleForTranslations),
                            ty + (_adjustDeltaTy * invertedScaleForTranslations));
                    }
                }
            }
        }

        /// <summary>
        /// topRect only takes hits in Adjust (SetCopyState), so these mouse events drive the adjust
        /// layer.
        /// </summary>
        private void topRect_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isInTopRegion = false;
            _controllerTo.MouseDown(this.topRect, e.GetPosition(this.topRect));
        }

        private void topRect_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _controllerTo.MouseUp(this.topRect);
        }

        private void topRect_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _controllerTo.MouseMove(e.GetPosition(this.topRect));
        }

        /// <summary>
        /// Expresses the controller transform relative to the target frame. The scale is the ratio
        /// of the two scales and the shift is the difference of the offsets in screen units;
        /// _oneOverInitialScale lets later code convert that shift into image pixels.
        /// </summary>
        private void CalculateAdjustDelta()
        {
            float initScale;
            float initTx;
            float initTy;
            frameTo.GetTransformValues(out initScale, out initTx, out initTy);

            float scale, tx, ty;
            _controllerTo.GetTransformValues(out scale, out tx, out ty);

            _oneOverInitialScale = 1 / initScale;

            _adjustDeltaScale = scale * _oneOverInitialScale;
            _adjustDeltaTx = tx - initTx;
            _adjustDeltaTy = ty - initTy;

            _adjustDeltaCalculated = true;
        }

        /// <summary>
        /// A press on the source frame routes the following touch frames to it.
        /// </summary>
        private void frameFrom_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isInTopRegion = true;
        }

        private void frameTo_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _isInTopRegion = false;
        }

        /// <summary>
        /// Switches modes. With _isSettingCopyState set, it updates the matching button or switch
        /// without re-entering, since those handlers turn off the other controls before they
        /// return. It then configures what the target frame and topRect accept, and the flag is
        /// cleared on every path out, including the throw.
        /// </summary>
        private void SetCopyState(CopyState newState)
        {
            if (_currentState == newState)
                return;

            _isSettingCopyState = true;
            _currentState = newState;

            switch (_currentState)
            {
                case CopyState.PickTarget:
                    btnPick.IsChecked = true;
                    topRect.IsHitTestVisible = false;
                    frameTo.CanPickColor = false;
                    frameTo.CanPickTarget = true;
                    frameTo.CanPanWithOneFinger = false;
                    frameTo.StartPickingTarget();
                    frameTo.IsHitTestVisible = true;
                    break;
                case CopyState.Clone:
                    btnClone.IsChecked = true;
                    topRect.IsHitTestVisible = false;
                    frameTo.StopPickingTargets();
                    frameTo.CanPickColor = false;
                    frameTo.CanPickTarget = true;
                    frameTo.CanPanWithOneFinger = false;
                    // IsAddingToSelection is true for Clone and Revert and false for Erase, which
                    // is what makes the same brush remove cloned pixels.
                    Fantasia.Tools.AvailableTools.OpacityLayerBrush.IsAddingToSelection = true;
                    frameTo.IsHitTestVisible = true;
                    break;
                case CopyState.Erase:
                    switchErase.State = SwitchState.Option2;
                    topRect.IsHitTestVisible = false;
                    frameTo.StopPickingTargets();
                    frameTo.CanPickColor = false;
                    frameTo.CanPickTarget = false;
                    frameTo.CanPanWithOneFinger = false;
                    Fantasia.Tools.AvailableTools.OpacityLayerBrush.IsAddingToSelection = false;
                    frameTo.IsHitTestVisible = true;
                    break;
                case CopyState.Revert:
                    switchErase.State = SwitchState.Option1;
                    topRect.IsHitTestVisible = false;
                    frameTo.StopPickingTargets();
                    frameTo.CanPickColor = false;
                    frameTo.CanPickTarget = false;
                    frameTo.CanPanWithOneFinger = false;
                    Fantasia.Tools.AvailableTools.OpacityLayerBrush.IsAddingToSelection = true;
                    frameTo.IsHitTestVisible = true;
                    break;
                case CopyState.Adjust:
                    switchAdjust.State = SwitchState.Option1;
                    // In Adjust the target frame ignores hits and topRect takes them for the
                    // controller.
                    topRect.IsHitTestVisible = true;
                    frameTo.StopPickingTargets();
                    frameTo.CanPickColor = false;
                    frameTo.CanPickTarget = false;
                    frameTo.CanPanWithOneFinger = false;
                    frameTo.IsHitTestVisible = false;
                    // The controller is seeded from the frame only when the layers are not already
                    // in Adjust, so a quick return to Adjust keeps the pending delta.
                    if (_effectiveState != CopyState.Adjust)
                    {
                        frameTo.GetTransformValues(out _adjustInitScale, out _adjustInitTx, out _adjustInitTy);

                        _controllerTo.SetTransform(
                            _adjustInitScale, _adjustInitTx, _adjustInitTy, 0f);

                        // Note: No need to reset _needToCommitAdjust since we can clone a pixel
                        // multiple times with no harm; moreover, if tap on return (less than tap and hold) fast without
                        // releading dragging by pixels, we want not to delete any pending changes in _adjustDelta
                        // and _needToCommitAdjust and wait until next commit (can be on navigate or on states change)
                    }
                    break;
                case CopyState.ZoomPan:
                    switchAdjust.State = SwitchState.Option2;
                    topRect.IsHitTestVisible = false;
                    frameTo.StopPickingTargets();
                    frameTo.CanPickColor = false;
                    frameTo.CanPickTarget = false;
                    frameTo.CanPanWithOneFinger = true;
                    frameTo.IsHitTestVisible = true;
                    break;
                default:
                    // The flag is reset before throwing so the UI handlers keep working.
                    _isSettingCopyState = false;
                    throw new ArgumentException("Unknown Copy state: " + _currentState);
            }
            _isSettingCopyState = false;
        }

        /// <summary>
        /// Mirrors the source pixels and its thumbnail horizontally, and mirrors the source target
        /// too so it stays on the same content; a normalized x of 0.3 becomes 0.7.
        /// </summary>
        private void btnFlip_Click(object sender, RoutedEventArgs e)
        {
            BitmapHelper.FlipHorizontal(_sourceImage.CommitSurface);
            _sourceImage.Invalidate();
            BitmapHelper.FlipHorizontal(_bitmapThumbFrom.Pixels, _bitmapThumbFrom.PixelWidth, _bitmapThumbFrom.PixelHeight);
            _bitmapThumbFrom.Invalidate();

            double targetPosX, targetPosY;
            frameFrom.GetTargetLocationNormalized(out targetPosX, out targetPosY);
            frameFrom.UpdateTargetNormalized(0, 1 - targetPosX, targetPosY);
        }

        /// <summary>
        /// While the initial screen is visible, back releases its resources and proceeds normally.
        /// Otherwise back steps the tutorial (cancelling only if a previous step existed), closes
        /// the settings, closes the save panel, or opens it, in that order. The editor is therefore
        /// left only through save, discard or the tutorial's first step.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (ctlInitialScreen.Visibility == Visibility.Visible)
            {
                ctlInitialScreen.ReleaseResources();
            }
            else
            {
                if (_tutorial != null)
                {
                    if (_tutorial.ShowPreviousStep())
                        e.Cancel = true;
                }
                else
                {

                    if (_isShowingSettings)
                    {
                        chkSettings.IsChecked = false;
                        ShowSettings(false);
                        e.Cancel = true;
                    }
                    else
                    {
                        if (_isSaveVisible)
                        {
                            ShowSaveDialog(false);
                            e.Cancel = true;
                        }
                        else
                        {
                            ShowSaveDialog(true);
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        private void ShowSaveDialog(bool show)
        {
            // Repeated requests for the current visibility do nothing.
            if (show == _isSaveVisible)
                return;
            _isSaveVisible = show;
            if (_isSaveVisible)
            {
                panelSave.Visibility = Visibility.Visible;
                btnSave.Focus();
            }
            else
                panelSave.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns to the previous page when possible, otherwise to the main page.
        /// </summary>
        private void NavigateAway()
        {
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
            else
            {
                Globals.NavigateSafe(NavigationService, Globals.MainPageUri);
            }
        }

        /// <summary>
        /// Save records the choice so OnNavigatingFrom keeps the edits. It bakes any pending
        /// adjust, builds the last effect mask from the clone layer and the painted mask, marks the
        /// image dirty, re-enables undo, stops tracking, and commits before leaving.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            _saveChanges = true;
            CommitAdjustIfNeeded();
            CombineOpacityLayersAndSetAsLastEffectMask(_clonedLayer.Pixels, Globals.MainImage.OpacityMask, Globals.Bitmaps.LastEffectOpacityMask);
            Globals.MainImage.MarkDirty();
            Globals.MainImage.SuspendUndo = false;
            Globals.MainImage.StopOpacityTrackingWhenUndoWasSuspended();
            Globals.MainImage.CommitIfNeeded();
            NavigateAway();
        }

        /// <summary>
        /// For each pixel, the clone layer's alpha (the top byte of an ARGB int) is OR-ed with the
        /// low byte of the mask. For example, 0x80 and 0x40 give 0xC0. The loop length comes from
        /// pixels, so the other two arrays must be at least as long.
        /// </summary>
        private static void CombineOpacityLayersAndSetAsLastEffectMask(int[] pixels, int[] opacityMask, byte[] opacityMaskToSaveTo)
        {
            int len = pixels.Length;
            for (int i = 0; i < len; ++i)
            {
                byte opacity = (byte)(pixels[i] >> 24);
                byte mask = (byte)opacityMask[i];
                opacityMaskToSaveTo[i] = (byte)(opacity | mask);
            }
        }

        /// <summary>
        /// Discard copies the snapshot back into the main image and marks it clean; because
        /// _saveChanges is no longer null, OnNavigatingFrom hands nothing back.
        /// </summary>
        private void btnDiscard_Click(object sender, RoutedEventArgs e)
        {
            _saveChanges = false;
            // Revert
            Array.Copy(_absoluteOriginal, 0, Globals.MainImage.CommitSurface.Pixels, 0, _absoluteOriginal.Length);
            Globals.MainImage.MarkClean();
            NavigateAway();
        }

        private void btnSaveCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the panel and stays in the editor.
            ShowSaveDialog(false);
        }
    }
}
