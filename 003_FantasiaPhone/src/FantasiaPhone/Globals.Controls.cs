using System.Windows.Media;
using Fantasia.Brushes;
using Fantasia.Imaging.Silverlight;
using Fantasia.Tools;

namespace FantasiaPhone
{
    /// <summary>
    /// The state the brush, colour and crop controls share.
    /// </summary>
    public static partial class Globals
    {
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

        public static partial class Bitmaps
        {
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
        }
    }
}
