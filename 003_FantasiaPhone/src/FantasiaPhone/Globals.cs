using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Fantasia.Brushes;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Utilities;

namespace FantasiaPhone
{
    /// <summary>
    /// State shared by the pages, the controls and the imaging core.
    /// </summary>
    public static partial class Globals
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
        /// Gives the brush the face it last used and the slider values stored for that face, if any.
        /// </summary>
        public static void RestoreFaceTypeBrushSettings(IFaceTypeBrush brush)
        {
            brush.FaceType = brush.Settings.FaceType;
            BrushFaceSettings settings = brush.Settings.FaceSettings[SettingsIndexFromBrushFace(brush.FaceType)];
            if (settings.Size <= 0)
            {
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
        /// Bitmaps shared by the pickers and the brushes, made on first use.
        /// </summary>
        public static partial class Bitmaps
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
        }
    }
}
