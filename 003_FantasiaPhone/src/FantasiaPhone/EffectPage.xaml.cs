/*
 * Runs one image effect as a paintable layer. On arrival, the chosen filter is built and the
 * picture as it stands becomes _original. The filter's output for _original is written into
 * _effect, which the main image shows through its opacity layer. Parameter editors write into the
 * filter and call UpdateEffect, which reruns the whole filter. Paint and erase switch the opacity
 * brush, and the presets panel reverseSelect fills the layer in one step. Save stores the mask for
 * the next visit.
 */
namespace FantasiaPhone
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Navigation;
    using Adorners;
    using Fantasia;
    using Fantasia.Imaging;
    using Fantasia.Imaging.Silverlight;
    using Fantasia.Imaging.Silverlight.Filters;
    using Fantasia.Imaging.Silverlight.Filters.Effects.Phone;
    using Fantasia.Tools;
    using Microsoft.Phone.Controls;

    /// <summary>
    /// Paints the effect chosen on the effect selection page into the picture: the effect of the
    /// whole picture lies under an opacity layer, painting reveals it and erasing hides it again.
    /// Save keeps the result as one undo step, Back leaves the picture as it was.
    /// </summary>
    public partial class EffectPage : PhoneApplicationPage
    {
        /// <summary>
        /// Built from Globals.SelectedEffect on arrival; the parameter editors change this
        /// instance.
        /// </summary>
        private SilverlightFilter _filter;
        /// <summary>
        /// The bitmap returned by SetOpacityMaskPaintingMode. Every filter run reads it, and an
        /// unsaved leave copies it back; it is null after leaving.
        /// </summary>
        private SilverlightBitmap _original;
        /// <summary>
        /// Globals.Bitmaps.Effect, whose pixel array receives each filter result in place.
        /// </summary>
        private SilverlightBitmap _effect;
        /// <summary>
        /// The main image's paint mode from before this page. It is restored on leave, whether the
        /// result was saved or not.
        /// </summary>
        private SavedPaintMode _savedPaintMode;
        /// <summary>
        /// The position editor waiting for a target on the picture, or null when no pick is
        /// running.
        /// </summary>
        private PositionControl _pickingPosition;
        /// <summary>
        /// Set by Save so that OnNavigatedFrom keeps the result instead of restoring the original
        /// pixels.
        /// </summary>
        private bool _isSaved;

        public EffectPage()
        {
            InitializeComponent();

            // percent is a fraction: 0.5 gives (int)127.5 = 127 opacity everywhere.
            reverseSelect.ClickUpdateMaskPercentage = percent => Globals.MainImage.FillOpacityLayer((int)(percent * 255));
            reverseSelect.ClickReverse = Reverse;
            // These method groups bind to the Globals.MainImage present when the page is
            // constructed. The lambdas read Globals.MainImage each time they run.
            reverseSelect.ClickHorizontalFade = Globals.MainImage.FillOpacityLayerHorizontalGradient;
            reverseSelect.ClickVerticalFade = Globals.MainImage.FillOpacityLayerVerticalGradient;
            reverseSelect.ClickVignetteFade = Globals.MainImage.FillOpacityLayerVignetteGradient;
            reverseSelect.ClickBorderFade = Globals.MainImage.FillOpacityLayerBorderFade;
            // Reapplies the mask stored by the last Save on this page.
            reverseSelect.ClickLastFxFade = () => Globals.MainImage.FillOpacityLayer(Globals.Bitmaps.LastEffectOpacityMask);
            reverseSelect.ClickClose = () => reverseSelect.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Maps each SelectedEffect to a new filter with default parameters. A value without a case
        /// throws NotSupportedException, so every effect needs a case here before the page can
        /// open.
        /// </summary>
        private static SilverlightFilter CreateFilter(SelectedEffect effect)
        {
            switch (effect)
            {
                case SelectedEffect.AdjustCieLAB: return new AdjustCieLABFilter();
                case SelectedEffect.AdjustRGB: return new AdjustRGBFilter();
                case SelectedEffect.Artistry: return new ArtistryFilter();
                case SelectedEffect.AutoFix: return new AutoFixFilter();
                case SelectedEffect.BeautyShot: return new BeautyShotFilter();
                case SelectedEffect.Bloat: return new BloatFilter();
                case SelectedEffect.Blur: return new BlurFilter();
                case SelectedEffect.BrightContSatGamma: return new BrightContSatGammaFilter();
                case SelectedEffect.ColorSelect: return new ColorSelectFilter();
                case SelectedEffect.ColorSwap: return new ColorSwapFilter();
                case SelectedEffect.Colorize: return new ColorizeFilter();
                case SelectedEffect.Comic: return new ComicFilter();
                case SelectedEffect.CrossC41: return new CrossC41Filter();
                case SelectedEffect.Curl: return new CurlFilter();
                case SelectedEffect.DarkDream: return new DarkDreamFilter();
                case SelectedEffect.Dramatic: return new DramaticFilter();
                case SelectedEffect.Fuzz: return new FuzzFilter();
                case SelectedEffect.GentlePainter: return new GentlePainterFilter();
                case SelectedEffect.Glow: return new GlowFilter();
                case SelectedEffect.Gradient: return new GradientFilter();
                case SelectedEffect.GradientLight: return new GradientLightFilter();
                case SelectedEffect.GradientMap: return new GradientMapFilter();
                case SelectedEffect.GradientThreshold: return new GradientThresholdFilter();
                case SelectedEffect.LifelikeColors: return new LifelikeColorsFilter();
                case SelectedEffect.Lomo: return new LomoFilter();
                case SelectedEffect.Mirror: return new MirrorFilter();
                case SelectedEffect.Negative: return new NegativeFilter();
                case SelectedEffect.Neon: return new NeonFilter();
                case SelectedEffect.OilPortrait: return new OilPortraitFilter();
                case SelectedEffect.OldPhoto: return new OldPhotoFilter();
                case SelectedEffect.OverlayGrunge: return new OverlayGrungeFilter();
                case SelectedEffect.OverlayLight: return new OverlayLightFilter();
                case SelectedEffect.PencilSketch: return new PencilSketchFilter();
                case SelectedEffect.Pinch: return new PinchFilter();
                case SelectedEffect.Pixelate: return new PixelateFilter();
                case SelectedEffect.Porta: return new PortaFilter();
                case SelectedEffect.Recolor: return new RecolorFilter();
                case SelectedEffect.RedEyesFix: return new RedEyesFixFilter();
                case SelectedEffect.RemoveTint: return new RemoveTintFilter();
                case SelectedEffect.Sepia: return new SepiaFilter();
                case SelectedEffect.Shadow: return new ShadowFilter();
                case SelectedEffect.Sharpen: return new SharpenFilter();
                case SelectedEffect.SimulatedHdr: return new SimulatedHdrFilter();
                case SelectedEffect.SoftLight: return new SoftLightFilter();
                case SelectedEffect.Solarize: return new SolarizeFilter();
                case SelectedEffect.Spotlight: return new SpotlightFilter();
                case SelectedEffect.Threshold: return new ThresholdFilter();
                case SelectedEffect.TiltShift: return new TiltShiftFilter();
                case SelectedEffect.Vignette: return new VignetteFilter();
                case SelectedEffect.VignetteOverlay: return new VignetteOverlayFilter();
                case SelectedEffect.Vintage: return new VintageFilter();
                case SelectedEffect.Watercolor: return new WatercolorFilter();
                case SelectedEffect.Woven: return new WovenFilter();
                case SelectedEffect.ZoomBlur: return new ZoomBlurFilter();
                default: throw new NotSupportedException("No filter for the effect " + effect);
            }
        }

        /// <summary>
        /// Only the effects listed here get editors; the rest run with their defaults. Each cast
        /// must match the type CreateFilter returns for the same effect. Each setter closure
        /// captures the filter, so later edits reach it.
        /// </summary>
        private void AddParameterEditors(SelectedEffect effect, SilverlightFilter filter)
        {
            switch (effect)
            {
                case SelectedEffect.ColorSelect:
                    var colorSelect = (ColorSelectFilter)filter;
                    AddPositionControl("colour to keep", colorSelect.Position, value => colorSelect.Position = value);
                    break;
                case SelectedEffect.ColorSwap:
                    var colorSwap = (ColorSwapFilter)filter;
                    AddHorizontalSwitch("red and blue", "red and green", colorSwap.SwapRedGreen, value => colorSwap.SwapRedGreen = value);
                    break;
                case SelectedEffect.Gradient:
                    var gradient = (GradientFilter)filter;
                    AddGradientEdit(gradient.Gradients, value => gradient.Gradients = value);
                    AddOrientationControl(gradient.Orientation, value => gradient.Orientation = value);
                    break;
                case SelectedEffect.GradientLight:
                    var gradientLight = (GradientLightFilter)filter;
                    AddGradientEdit(gradientLight.Gradients, value => gradientLight.Gradients = value);
                    AddOrientationControl(gradientLight.Orientation, value => gradientLight.Orientation = value);
                    break;
                case SelectedEffect.GradientMap:
                // Both effects share one editor, and the cast succeeds only for filters that are
                // GradientEffectFilter instances.
                case SelectedEffect.GradientThreshold:
                    var gradientEffect = (GradientEffectFilter)filter;
                    AddGradientEdit(gradientEffect.Gradients, value => gradientEffect.Gradients = value);
                    break;
                case SelectedEffect.OverlayLight:
                    var overlayLight = (OverlayLightFilter)filter;
                    AddFitSelectControl(overlayLight.Fit, value => overlayLight.Fit = value);
                    break;
                case SelectedEffect.Spotlight:
                    var spotlight = (SpotlightFilter)filter;
                    AddPositionControl("light at", spotlight.Center, value => spotlight.Center = value);
                    break;
                case SelectedEffect.Vignette:
                    var vignette = (VignetteFilter)filter;
                    AddBooleanControl("white", vignette.White, value => vignette.White = value);
                    break;
                case SelectedEffect.Bloat:
                    var bloat = (BloatFilter)filter;
                    AddPositionControl("center", bloat.Center, value => bloat.Center = value);
                    break;
                case SelectedEffect.Mirror:
                    var mirror = (MirrorFilter)filter;
                    AddOrientationControl(mirror.Orientation, value => mirror.Orientation = value);
                    break;
                case SelectedEffect.Pinch:
                    var pinch = (PinchFilter)filter;
                    AddPositionControl("center", pinch.Center, value => pinch.Center = value);
                    break;
                case SelectedEffect.TiltShift:
                    var tiltShift = (TiltShiftFilter)filter;
                    AddPositionControl("center", tiltShift.Center, value => tiltShift.Center = value);
                    AddOrientationControl(tiltShift.Orientation, value => tiltShift.Orientation = value);
                    break;
                case SelectedEffect.ZoomBlur:
                    var zoomBlur = (ZoomBlurFilter)filter;
                    AddPositionControl("center", zoomBlur.Center, value => zoomBlur.Center = value);
                    break;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // When this reports fast app switching, all setup is skipped, and the page keeps the
            // filter, bitmaps and handlers it already has.
            if (Globals.GetIsFastAppSwitchingAndReset())
                return;
            base.OnNavigatedTo(e);

            _filter = CreateFilter(Globals.SelectedEffect);
            // Pending work is committed before the paint mode is saved and the painting mode takes
            // the picture.
            Globals.MainImage.CommitIfNeeded();
            _savedPaintMode = Globals.MainImage.GetPaintMode();

            // The order matters: _effect must be set before its pixels go into the painting mode,
            // and _original must exist before UpdateEffect filters it.
            _effect = Globals.Bitmaps.Effect;
            // RecalcEffect is passed in as the callback, and the returned bitmap becomes the
            // source for every filter run.
            _original = Globals.MainImage.SetOpacityMaskPaintingMode(_effect.Pixels, 0, null, RecalcEffect, true);
            // Paired with StopDisplacementOrOpacityTrackingAndCollapseUndo, which is called either
            // by Save or by an unsaved leave.
            Globals.MainImage.StartOpacityTrackingAndSetUndoLimit(0);
            AddParameterEditors(Globals.SelectedEffect, _filter);
            // Fills _effect before the presets panel is initialised with it.
            UpdateEffect();
            reverseSelect.Init(_original, _effect, Globals.Bitmaps.LastEffectOpacityMask);

            imageFrame.SetImage(Globals.MainImage);
            imageFrame.CanPickColor = false;
            imageFrame.CurrentTool = AvailableTools.OpacityLayerBrush;
            Globals.AlwaysShowBrushOutlineInEffects = true;
            imageFrame.Fit();
            imageFrame.InitTrackingResources();
            // Handlers added here are removed in OnNavigatedFrom.
            imageFrame.StartPaint += imageFrame_StartPaint;
            imageFrame.TargetsSelected += imageFrame_TargetsSelected;
            // The page starts in paint mode, matching btnPaint.
            AvailableTools.OpacityLayerBrush.IsAddingToSelection = true;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Mirrors the early return in OnNavigatedTo, so a fast app switch leaves everything in
            // place.
            if (Globals.IsFastAppSwitchingUri(e.Uri))
                return;
            base.OnNavigatedFrom(e);

            imageFrame.StartPaint -= imageFrame_StartPaint;
            imageFrame.TargetsSelected -= imageFrame_TargetsSelected;
            imageFrame.ReleaseTrackingResources();
            imageFrame.SetImage(null);
            Globals.AlwaysShowBrushOutlineInEffects = false;
            // Without Save, the committed surface gets back the pixels of _original and the
            // display is refreshed. Tracking is then stopped with true as the first argument,
            // where Save passes false.
            if (!_isSaved)
            {
                Array.Copy(_original.Pixels, Globals.MainImage.CommitSurface.Pixels, _original.Pixels.Length);
                Globals.MainImage.Invalidate();
                Globals.MainImage.StopDisplacementOrOpacityTrackingAndCollapseUndo(true, Globals.SelectedEffect.ToString());
            }
            // Restored on both paths.
            Globals.MainImage.SetPaintMode(_savedPaintMode);
            // From here on, UpdateEffect and RecalcEffect must not run until OnNavigatedTo sets
            // these fields again.
            _original = null;
            _effect = null;
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Back first closes an open presets panel and cancels the navigation. Otherwise the
            // page leaves, and OnNavigatedFrom restores the picture unless it was saved.
            if (reverseSelect.Visibility == Visibility.Visible)
            {
                reverseSelect.Visibility = Visibility.Collapsed;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Callback handed to SetOpacityMaskPaintingMode. Whenever the image calls it, the painting
        /// mode is set up again on that image with the same effect array. _original is then
        /// replaced by the new return value, and the effect is recomputed from it.
        /// </summary>
        private void RecalcEffect(ImageData image)
        {
            _original = image.SetOpacityMaskPaintingMode(_effect.Pixels, 0, null, RecalcEffect, true);
            UpdateEffect();
        }

        /// <summary>
        /// Computes the effect of the picture as it was when the page opened, with the filter's
        /// current parameters, and shows it through the opacity layer.
        /// </summary>
        private void UpdateEffect()
        {
            // Every call filters the full picture, so each parameter change costs a whole filter
            // pass.
            SilverlightBitmap result = _filter.Apply(_original);
            // Copied into the existing array, the one passed to SetOpacityMaskPaintingMode,
            // instead of replacing _effect.
            Array.Copy(result.Pixels, _effect.Pixels, _effect.Pixels.Length);
            Globals.MainImage.SignalUpdatedLayerChanged();
            // The presets panel is refreshed here only while visible; btnPresets_Click refreshes
            // it when it opens.
            if (reverseSelect.Visibility == Visibility.Visible)
                reverseSelect.SetEffectImage(_effect);
        }

        private void Reverse()
        {
            // The two flags reported by InvertOpacityLayer are not used here.
            bool all0, all255;
            Globals.MainImage.InvertOpacityLayer(out all0, out all255);
        }

        #region Parameter editors

        private void AddPositionControl(string title, Point value, Action<Point> setValue)
        {
            var control = new PositionControl();
            control.Title = title;
            // Initial values are set without events, and in the other editors before handlers are
            // attached, so building the editors never triggers UpdateEffect.
            control.UpdateValueNoEvents(value.X, value.Y);
            // Each change writes the value into the filter and recomputes the whole effect.
            control.ValueChanged = (sender, x, y) => { setValue(new Point(x, y)); UpdateEffect(); };
            // Picks a point from the picture. The control is remembered, target picking starts at
            // its current value, and imageFrame_TargetsSelected completes the pick.
            control.EnterPickMode = sender =>
            {
                _pickingPosition = sender;
                imageFrame.CanPickTarget = true;
                imageFrame.StartPickingTargets(sender.Value.X, sender.Value.Y);
            };
            panelParameters.Children.Add(control);
        }

        private void AddOrientationControl(Orientation value, Action<Orientation> setValue)
        {
            var control = new OrientationControl();
            control.Orientation = value;
            control.ValueChanged += (sender, newValue) => { setValue(newValue); UpdateEffect(); };
            panelParameters.Children.Add(control);
        }

        private void AddFitSelectControl(FitOp value, Action<FitOp> setValue)
        {
            var control = new FitSelectControl();
            control.FitOp = value;
            control.FitSelected = () => { setValue(control.FitOp); UpdateEffect(); };
            panelParameters.Children.Add(control);
        }

        private void AddHorizontalSwitch(string title1, string title2, bool value, Action<bool> setValue)
        {
            var control = new HorizontalSwitch();
            control.Title1 = title1;
            control.Title2 = title2;
            control.State = value;
            control.StateChanged += () => { setValue(control.State); UpdateEffect(); };
            panelParameters.Children.Add(control);
        }

        private void AddBooleanControl(string title, bool value, Action<bool> setValue)
        {
            var control = new BooleanControl();
            control.Title = title;
            control.IsChecked = value;
            control.Checked += (sender, e) => { setValue(true); UpdateEffect(); };
            control.Unchecked += (sender, e) => { setValue(false); UpdateEffect(); };
            panelParameters.Children.Add(control);
        }

        private void AddGradientEdit(List<GradientInfo> value, Action<List<GradientInfo>> setValue)
        {
            var control = new GradientEdit();
            var colorPicker = new SmallColorPicker();
            colorPicker.Visibility = Visibility.Collapsed;
            control.Gradients = value;
            control.RecreateGradients();
            control.ValueChanged += (sender, gradient) => { setValue(gradient); UpdateEffect(); };
            // The colour picker stays hidden until the gradient asks for it, and it then edits the
            // gradient's current colour.
            control.RequestColorPicker += (sender, e) =>
            {
                colorPicker.UpdateValueNoEvents(control.CurrentColor);
                colorPicker.Visibility = Visibility.Visible;
            };
            colorPicker.ColorSelected += (sender, color) => control.CurrentColor = color;
            panelParameters.Children.Add(control);
            panelParameters.Children.Add(colorPicker);
        }

        #endregion

        private void imageFrame_StartPaint()
        {
            // Before each stroke, the brush is updated if the view scale has changed.
            AvailableTools.OpacityLayerBrush.UpdateBrushesForScaleChangeIfNeeded();
        }

        private void imageFrame_TargetsSelected(bool isInProgress, int targetCount, int targetIndexOrNegative, double[] targets)
        {
            // A pick is taken only when a position control is waiting, the selection is finished
            // and a real target index is given; drags in progress and negative indexes are
            // ignored.
            if (_pickingPosition == null || isInProgress || targetIndexOrNegative < 0)
                return;

            PositionControl picked = _pickingPosition;
            // Cleared before the value is handed over, so a later event cannot apply to the same
            // control twice.
            _pickingPosition = null;
            imageFrame.StopPickingTargets();
            imageFrame.CanPickTarget = false;
            // The first two values of targets are taken as x and y.
            picked.Value = new Point(targets[0], targets[1]);
        }

        private void btnPaint_Checked(object sender, RoutedEventArgs e)
        {
            // Adding to the selection paints the effect in.
            AvailableTools.OpacityLayerBrush.IsAddingToSelection = true;
        }

        private void btnErase_Checked(object sender, RoutedEventArgs e)
        {
            // Removing from the selection hides the effect again.
            AvailableTools.OpacityLayerBrush.IsAddingToSelection = false;
        }

        private void btnPresets_Click(object sender, RoutedEventArgs e)
        {
            // The panel is brought up to date with the current effect and mask before it is shown.
            reverseSelect.SetEffectImage(_effect);
            reverseSelect.SetOpacityMask(Globals.MainImage.OpacityMask);
            reverseSelect.Visibility = Visibility.Visible;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Must be set before navigating away, so that OnNavigatedFrom keeps the result.
            _isSaved = true;
            // Stores the mask where ClickLastFxFade and reverseSelect.Init read it on the next
            // visit.
            Globals.MainImage.ExtractOpacityLayer(Globals.Bitmaps.LastEffectOpacityMask);
            Globals.MainImage.StopDisplacementOrOpacityTrackingAndCollapseUndo(false, Globals.SelectedEffect.ToString());
            // Without a back entry, the page navigates to the main page instead.
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
            else
                Globals.NavigateSafe(NavigationService, Globals.MainPageUri);
        }
    }
}
