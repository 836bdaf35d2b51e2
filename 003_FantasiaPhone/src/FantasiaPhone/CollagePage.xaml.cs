/*
 * Drives a collage editor: the user picks a frame from a thumbnail grid, fills each placeholder
 * with a photo, pans, zooms or flips it, and renders the result back into the app's main image.
 * SetFrameInView loads or builds the frame, fits it to the viewport and calls SetImagePanels,
 * which keeps a clipped Canvas and a transparent selection Path for each placeholder. Touches on a
 * Path go to the shared TransformController, whose callbacks reach PathSelected and
 * TransformUpdate for the selected index. SetView switches among the four ViewType states, while
 * _loadedPhotos and _differentLoadedPhotos track each placeholder's bitmap and which picked photos
 * may be recycled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Input.Touch;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Phone.Tasks;
using System.IO;
using System.ComponentModel;
using Fantasia.Imaging;
using Fantasia.Imaging.Silverlight;
using Fantasia.Imaging.Silverlight.Utilities;
using Fantasia.Utilities;
using Path = System.Windows.Shapes.Path;

namespace FantasiaPhone
{
    public partial class CollagePage : PhoneApplicationPage
    {
        /// <summary>
        /// The page's four states, switched only through SetView: choosing a frame from the large
        /// grid, editing with no placeholder selected, a selected placeholder with the floating
        /// command bar, and the photo-source picker that replaces that bar.
        /// </summary>
        private enum ViewType
        {
            SelectFrame = 0, Edit = 1, EditWithCommandBar, EditGetPhoto
        }

        /// <summary>
        /// Cap on the entries kept in _differentLoadedPhotos before SetLoadedPhoto starts recycling
        /// ones that no placeholder shows; the list can still grow past it when every entry is in
        /// use.
        /// </summary>
        private const int MAX_DIFFERENT_LOADED_PHOTOS = 5;
        /// <summary>
        /// Command bar size in pixels, used by PathSelected to center the bar above a placeholder
        /// and keep it on screen.
        /// </summary>
        private const int COMMAND_BAR_WIDTH = 152;
        private const int COMMAND_BAR_HEIGHT = 80;
        /// <summary>
        /// Side of each frame tile in the bottom strip, and the step unit of GetHorizontalOffset.
        /// </summary>
        private const int SMALL_TILE_WIDTH = 70;
        /// <summary>
        /// Upper bound on photo zoom, handed to the TransformController.
        /// </summary>
        private const float MaxScale = 20f;

		/// <summary>
		/// Frame catalogue. A frame either names a bitmap in BasePathOrPng (a ".png" file, or a
		/// base name to which SetFrameInView appends ".jpg" and "mask.jpg") or, with BasePathOrPng
		/// null, a FrameType built at run time. Placeholders and SelectionClips are in frame pixel
		/// coordinates. Where they are left null they default to the whole frame, and the Width and
		/// Height of bitmap frames come from the loaded bitmap.
		/// </summary>
		private FrameInfo[] _frames = new FrameInfo[]
		{
			new FrameInfo { ThumbnailPath = "Images/Frames/pola01t.jpg",
                BasePathOrPng = "Images/Frames/pola01",
                Placeholders = new Geometry[] { new RectangleGeometry { Rect = new Rect(32, 32, 322, 322) } },
                SelectionClips = new Geometry[] { new RectangleGeometry { Rect = new Rect(32, 32, 322, 322) } } },
			new FrameInfo { ThumbnailPath = "Images/Frames/vert3t.jpg", Width = 720, Height = 960, FrameType = typeof(Frame3Vertical) },
			new FrameInfo { ThumbnailPath = "Images/Frames/versust.jpg", Width = 960, Height = 720, FrameType = typeof(FrameVersus) },
			new FrameInfo { ThumbnailPath = "Images/Frames/beforeAftert.jpg", Width = 1024, Height = 768, FrameType = typeof(FrameBeforeAfter), FillToFrameInitially = true, IsBeforeAfter = true },
			new FrameInfo { ThumbnailPath = "Images/Frames/stripst.jpg", BasePathOrPng = "Images/Frames/strips.png" },
			new FrameInfo { ThumbnailPath = "Images/Frames/clustert.jpg", BasePathOrPng = "Images/Frames/cluster.png" },
			new FrameInfo { ThumbnailPath = "Images/Frames/raisedEdgesHorizT.jpg", BasePathOrPng = "Images/Frames/raisedEdgesHoriz.png" },
			new FrameInfo { ThumbnailPath = "Images/Frames/frame03t.jpg", BasePathOrPng = "Images/Frames/frame03" },
			new FrameInfo { ThumbnailPath = "Images/Frames/moments06t.jpg", BasePathOrPng = "Images/Frames/moments06",
                Placeholders = new Geometry[] { new RectangleGeometry { Rect = new Rect(172, 233, 518, 389) } },
                SelectionClips = new Geometry[] { new RectangleGeometry { Rect = new Rect(172, 233, 518, 389) } }
            }
		};

        /// <summary>
        /// One Canvas per placeholder of the current frame, each holding a single Image as child 0.
        /// Index i matches child i of panelView and the selection Path at child i of
        /// panelViewSelection.
        /// </summary>
        private List<Canvas> _imagePanels = new List<Canvas>();
        /// <summary>
        /// Distinct photos picked from the camera or the library, oldest first. CanOverwrite marks
        /// entries that no current placeholder shows and that may be recycled.
        /// </summary>
        private List<BitmapInfo> _differentLoadedPhotos = new List<BitmapInfo>();
        /// <summary>
        /// Bitmap shown in each placeholder, by index. It may hold more entries than the current
        /// frame has placeholders, so photos survive switching to a frame with fewer slots and
        /// back.
        /// </summary>
        private List<WriteableBitmap> _loadedPhotos = new List<WriteableBitmap>();

        /// <summary>
        /// Tile margins in the large frame grid and in the bottom strip;
        /// SwitchButtonsAndUpdateDimensions applies them when tiles move between the two.
        /// </summary>
        private Thickness _marginLargeTile = new Thickness(26, 80, 0, 0);
        private Thickness _marginSmallTile = new Thickness(12, 6, 0, 6);
        private DoubleCollection _marchingDots = new DoubleCollection();

        private TimeSpan MOVE_TIME = TimeSpan.FromSeconds(0.2);
        private SolidColorBrush _imageBackground = new SolidColorBrush(Colors.White);
        private SolidColorBrush _transparentBrush = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// One BitmapCache shared by all placeholder images; SetBitmapCacheIfNeeded attaches or
        /// removes it.
        /// </summary>
        private BitmapCache _cache = new BitmapCache();
        /// <summary>
        /// Index of the selected placeholder, or -1 for none. Flip and photo replacement throw when
        /// it is negative, and TransformUpdate ignores updates.
        /// </summary>
        private int _lastSelectedIndex = -1;

        private Point _zeroPointFive = new Point(0.5, 0.5);
        private Thickness _zeroMargin = new Thickness(0);

        /// <summary>
        /// Target position of the command bar from the last selection; the next selection animates
        /// from here when the bar is already up. The start values place the first bar left of the
        /// screen.
        /// </summary>
        private double _lastX = -160, _lastY = 80;
        private SolidColorBrush _accentBrush;
        private DispatcherTimer _moveTimer;
        private FrameInfo _currentFrameInfo;
        private Style _btnfileOpsStyle;
        /// <summary>
        /// Selection Path currently highlighted, used to tell a re-tap from a new selection.
        /// </summary>
        private Path _lastSelectedPath;
        // this is only not null while the mouse is down
        private Path _currPath;
        /// <summary>
        /// Set once the before/after images in the photo picker have been filled, so later visits
        /// skip reassigning them.
        /// </summary>
        private bool _getPhotoShown;

        private ViewType _currentView;

        private const int TAP_DELTA = 12;

        #region Frame display, frame selection, and touch control

        // the margin left for the selection for the screen width is screenWidth - _frameViewport.Width
        private Rect _frameViewport = new Rect(0, 0, Globals.SCREEN_WIDTH, Globals.SCREEN_HEIGHT - 178);
        /// <summary>
        /// Display transform shared by the placeholder clips and selection paths: it scales frame
        /// pixels to the screen and offsets them to the centered frame origin. btnSave_Click
        /// inverts it to render at full frame size.
        /// </summary>
        private CompositeTransform _frameTransform = new CompositeTransform();
        private double _frameScreenWidth;
        private double _frameXOrigin = 0;
        private double _frameYOrigin = 0;
        private TransformController _controller;
        /// <summary>
        /// Time the last chooser or camera task was shown; CaptureTask_Completed uses it to tell an
        /// instant cancel from a real one.
        /// </summary>
        private DateTime _photoChooserStarted;

		/// <summary>
		/// Builds a 200 by 200 button in the large grid for each frame, tagged with its FrameInfo,
		/// and wires the TransformController so drag and resize updates reach TransformUpdate while
		/// the rotation and pinch start/complete callbacks do nothing.
		/// </summary>
		public CollagePage()
		{
            InitializeComponent();

            _accentBrush = (SolidColorBrush)Application.Current.Resources["accentBrush"];
            _btnfileOpsStyle = (Style)Application.Current.Resources["btnFileOps"];
            _marchingDots.Add(2);
            _marchingDots.Add(2);

            int frameCount = _frames.Length;

            // Make sure bitmaps are loaded before adding them to the control
            Style style = (Style)Application.Current.Resources["btnStyle"];
			for (int i = 0; i < frameCount; ++i)
			{
                var info = _frames[i];
                var b = new Button
                {
                    Width = 200,
                    Height = 200,
                    Margin = _marginLargeTile,
                    Style = style,
                    Tag = info,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                b.Click += frameBtn_Click;
                var bitmap = ImageCache.GetNoCache(info.ThumbnailPath);
				var image = new Image { Tag = info, Source = bitmap, Stretch = Stretch.Uniform };
                b.Content = image;

                panelFrames.Children.Add(b);
			}

            // The strip's layout pass is where a scroll offset queued by frameBtn_Click gets
            // applied.
            scrollBottom.LayoutUpdated += scrollBottom_LayoutUpdated;

            _controller = new TransformController();
            // A tap that doesn't move becomes a Click callback, and a tap that turns into a drag
            // raises MoveStartingInsteadOfClick instead; both end in PathSelected.
            _controller.IsClickEnabled = true;
            _controller.RotateTo0 = NoOp;
            _controller.RotateTo90 = NoOp;
            _controller.MaxScale = MaxScale;
            _controller.Update = TransformUpdate;
            _controller.PinchStart = NoOp;
            _controller.PinchComplete = NoOp;
            _controller.Click = _controller_Click;
            _controller.MoveStartingInsteadOfClick = _controller_MoveStartingInsteadOfClick;
        }

        /// <summary>
        /// Returns the first index at or after startIndex whose entry may be recycled, or -1 when
        /// every such entry still shows in a placeholder. With entries [A in use, B free, C free]
        /// and startIndex 0 it returns 1.
        /// </summary>
        private int GetNextOverwritablePhotoIndex(int startIndex)
        {
            var count = _differentLoadedPhotos.Count;
            int t = startIndex;
            while (t < count)
            {
                if (_differentLoadedPhotos[t].CanOverwrite) return t;
                ++t;
            }
            return -1;
        }

        /// <summary>
        /// If the photo is not currently visible in the frame, look to
        /// replace the oldest photo. See if oldest photo is visible, and if
        /// not then replace it. If so, replace next-oldest photo, if
        /// not visible, etc..
        /// </summary>
        private void SetLoadedPhoto(WriteableBitmap photo, int index, bool isExisting)
        {
            // Main image surfaces and photos already known (isExisting) are never registered as
            // distinct photos; only new camera or library bitmaps enter the recycle list.
            if (photo != Globals.MainImage.CommitSurface.Bitmap
                && photo != Globals.MainImage.EraserOriginal.Bitmap
                && !isExisting)
            {
                var found = false;
                foreach (var bit in _differentLoadedPhotos)
                {
                    if (bit.Bitmap == photo)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    var replaced = false;
                    // When the list is full, the first free entry is reused for the new photo and
                    // rotated to the end, which keeps the list oldest first. For [A, B, C, D, E]
                    // with B free and new photo F, the entry at 1 gets F and the list becomes [A,
                    // C, D, E, F].
                    if (_differentLoadedPhotos.Count >= MAX_DIFFERENT_LOADED_PHOTOS)
                    {
                        int replaceIndex = GetNextOverwritablePhotoIndex(0);
                        if (replaceIndex >= 0)
                        {
                            replaced = true;
                            _differentLoadedPhotos[replaceIndex].Bitmap = photo;
                            _differentLoadedPhotos[replaceIndex].CanOverwrite = false;
                            // swap the least-recently used thing to the end
                            var count = _differentLoadedPhotos.Count;
                            var replacing = _differentLoadedPhotos[replaceIndex];
                            for (int t = replaceIndex; t < count - 1; ++t)
                            {
                                _differentLoadedPhotos[t] = _differentLoadedPhotos[t + 1];
                            }
                            _differentLoadedPhotos[count - 1] = replacing;
                        }
                    }
                    // With no free slot, or a list not yet full, the photo is appended, so the
                    // list can exceed MAX_DIFFERENT_LOADED_PHOTOS.
                    if (!replaced)
                    {
                        _differentLoadedPhotos.Add(new BitmapInfo
                        {
                            Bitmap = photo,
                            CanOverwrite = false
                        });
                    }
                }
            }
            // Pads with the new photo so that index is valid even on the first use of that slot;
            // the padded slots then hold the same photo.
            while (index >= _loadedPhotos.Count)
            {
                _loadedPhotos.Add(photo);
            }
            // The bitmap that was in this slot may now be unused: its entry is marked free unless
            // another placeholder of the current frame still shows it.
            var prev = _loadedPhotos[index];
            _loadedPhotos[index] = photo;
            var max = _differentLoadedPhotos.Count;
            BitmapInfo info = null;
            for (int t = 0; t < max; ++t)
            {
                if (_differentLoadedPhotos[t].Bitmap == prev)
                {
                    info = _differentLoadedPhotos[t];
                    break;
                }
            }
            if (info != null)
            {
                info.CanOverwrite = true;
                var maxPhotos = _currentFrameInfo.Placeholders.Length;
                for (int t = 0; t < maxPhotos; ++t)
                {
                    if (_loadedPhotos[t] == info.Bitmap)
                    {
                        info.CanOverwrite = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Makes _loadedPhotos at least newCount long by filling new slots with the main image's
        /// CommitSurface bitmap. For a before/after frame, slot 1 is set to the EraserOriginal
        /// bitmap, replacing whatever that slot held. It then recomputes CanOverwrite for every
        /// distinct photo from the first newCount slots, so recycling reflects the new frame.
        /// </summary>
        private void ExtendLoadedPhotosWithCurrentBitmap(FrameInfo frameInfo, int newCount)
        {
            var countToAdd = newCount - _loadedPhotos.Count;
            var currentBitmap = Globals.MainImage.CommitSurface.Bitmap;
            for (int i = 0; i < countToAdd; ++i)
            {
                _loadedPhotos.Add(currentBitmap);
            }
            if (frameInfo.IsBeforeAfter && _loadedPhotos.Count > 1)
            {
                _loadedPhotos[1] = Globals.MainImage.EraserOriginal.Bitmap;
            }
            foreach (var differentPhoto in _differentLoadedPhotos)
            {
                differentPhoto.CanOverwrite = true;
                for (int i = 0; i < newCount; ++i)
                {
                    if (_loadedPhotos[i] == differentPhoto.Bitmap)
                    {
                        differentPhoto.CanOverwrite = false;
                        break;
                    }
                }
            }

        }

		/// <summary>
		/// Target for the TransformController callbacks this page ignores.
		/// </summary>
		private void NoOp() { }

		/// <summary>
		/// Controller callback while the selected photo is resized: applies the new display size
		/// and angle to the selected placeholder's Image. Does nothing when no placeholder is
		/// selected.
		/// </summary>
		private void TransformUpdate(double newWidth, double newHeight, double newAngle, float newScale)
		{
            if (_lastSelectedIndex < 0) return;

            var panel = _imagePanels[_lastSelectedIndex];
            var img = (Image)panel.Children[0];
            img.Width = newWidth;
            img.Height = newHeight;
            var transform = (CompositeTransform)img.RenderTransform;
            transform.Rotation = newAngle;
            // big pics make me crash, so I want to turn off cache above a certain size
            SetBitmapCacheIfNeeded(img, newWidth, newHeight);
        }

        /// <summary>
        /// Caching is dropped when either side exceeds 2048 and restored otherwise. For example, a
        /// 2500 by 1000 image loses its cache, and shrinking it to 2000 by 800 brings the shared
        /// cache back. The checks on CacheMode avoid reassigning it when nothing changes.
        /// </summary>
        private void SetBitmapCacheIfNeeded(Image image, double width, double height)
        {
            if (width > 2048 || height > 2048)
            {
                if (image.CacheMode != null)
                {
                    image.CacheMode = null;
                }
                return;
            }
            else if (image.CacheMode == null)
            {
                image.CacheMode = _cache;
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the placeholder visuals for a frame whose Placeholders are already set, after
        /// clearing the selection and switching to Edit. It grows or shrinks _imagePanels and the
        /// matching selection Paths to the placeholder count. Then, for each slot, it shows the
        /// slot's photo, clips the Canvas to the placeholder mapped through imageTransform, fits
        /// the photo, and resets the dashed selection outline to hidden.
        /// </summary>
        private void SetImagePanels(FrameInfo info, Transform imageTransform)
        {
            if (info.Placeholders == null) throw new ArgumentException("frame info should be initialized by now (info.Placeholders is null)");
            _lastSelectedPath = null;
            _lastSelectedIndex = -1;

            SetView(ViewType.Edit);
            var placeholderCount = info.Placeholders.Length;
            ExtendLoadedPhotosWithCurrentBitmap(info, placeholderCount);

            var panelChildren = panelView.Children;
            var viewSelectionChildren = panelViewSelection.Children;
            var old = _imagePanels.Count;
            // In new slots the Image ignores hits, so touches reach the selection Path above it;
            // the Path's mouse handlers feed the TransformController.
            for (int i = old; i < placeholderCount; ++i)
            {
                var canvas = new Canvas { Background = _imageBackground };
                var img = new Image();
                img.IsHitTestVisible = false;
                img.RenderTransformOrigin = _zeroPointFive;
                img.RenderTransform = new CompositeTransform();
                canvas.Children.Add(img);
                _imagePanels.Add(canvas);
                panelChildren.Add(canvas);

                var path = new Path();
                path.MouseLeftButtonDown += path_MouseLeftButtonDown;
                path.MouseMove += path_MouseMove;
                path.MouseLeftButtonUp += path_MouseLeftButtonUp;
                viewSelectionChildren.Add(path);
            }

            // Surplus slots are removed from the end, so the indices of the remaining panels,
            // Paths and _imagePanels stay aligned.
            for (int i = old - 1; i >= placeholderCount; --i)
            {
                var panel = _imagePanels[i];
                panel.Clip.Transform = null; // NOTE don't need to transform since we're throwing away the Geometries
                panel.Clip = null;
                panelChildren.RemoveAt(i);
                _imagePanels.RemoveAt(i);
                var viewSelPath = (Path)viewSelectionChildren[i];
                viewSelPath.Data = null; // NOTE Same as above - clear geometry to help w/ memory leaks
                viewSelectionChildren.RemoveAt(i);
                ((Image)panel.Children[0]).Source = null;
                panel.Children.Clear();
            }

            // The whole frame in screen coordinates, used when the frame asks for photos to fill
            // it rather than their own placeholders.
            var viewport = imageTransform.TransformBounds(new Rect(0, 0, info.Width, info.Height));

            for (int i = 0; i < placeholderCount; ++i)
            {
                var canvas = _imagePanels[i];
                var image = (Image)canvas.Children[0];
                image.Source = _loadedPhotos[i];
                var transform = (CompositeTransform)image.RenderTransform;
                transform.Rotation = 0;

                // NOTE works only so long as rectangles
                var clip = info.Placeholders[i];
                // The clip Geometry stays in frame coordinates and is mapped through the shared
                // display transform, so it renders at screen size.
                clip.Transform = imageTransform;
                canvas.Clip = clip;

                // Frames with FillToFrameInitially start each photo covering the whole frame; the
                // other frames fit each photo to its own placeholder bounds.
                if (info.FillToFrameInitially)
                {
                    TransformController.Fill(viewport, transform, _loadedPhotos[i].PixelWidth,
                        _loadedPhotos[i].PixelHeight, image);
                }
                else
                {
                    TransformController.Fill(clip.Bounds, transform, _loadedPhotos[i].PixelWidth,
                        _loadedPhotos[i].PixelHeight, image);
                }

                // The selection Path stays invisible until PathSelected raises its opacity; its
                // Tag holds the slot index that PathSelected reads.
                var selectionClip = info.SelectionClips[i];
                selectionClip.Transform = imageTransform;
                var selectionPath = (Path)viewSelectionChildren[i];
                selectionPath.Fill = _transparentBrush;
                selectionPath.Opacity = 0;
                selectionPath.Tag = i;
                selectionPath.Data = null; // forces refresh, otherwise it may not display
                selectionPath.Data = selectionClip;
                selectionPath.Stroke = _accentBrush;
                var dashArray = new DoubleCollection();
                dashArray.Add(2);
                dashArray.Add(4);
                selectionPath.StrokeDashArray = dashArray;
                selectionPath.StrokeThickness = 2;
                selectionPath.StrokeDashCap = PenLineCap.Round;
            }
        }

        #region Path selection, start moving, pinch

		/// <summary>
		/// Touch down on a placeholder starts tracking it in _currPath and hands the point to the
		/// controller. Marking the event handled keeps LayoutRoot_MouseLeftButtonDown from closing
		/// the command bar. While the photo picker is open, taps are swallowed.
		/// </summary>
		private void path_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            if (_currentView == ViewType.EditGetPhoto)
            {
                e.Handled = true;
                return;
            }
			var path = (Path)sender;
			_currPath = path;
            e.Handled = true;
			_controller.MouseDown(path, e.GetPosition(path));
		}

        /// <summary>
        /// Moves are forwarded only between a down and an up on a placeholder.
        /// </summary>
        private void path_MouseMove(object sender, MouseEventArgs e)
        {
            if (_currPath == null) return;
            var path = (Path)sender;
            _controller.MouseMove(e.GetPosition(path));
        }

        private void path_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_currPath == null) return;
			var path = (Path)sender;
			e.Handled = true;
            _controller.MouseUp(path);
            _currPath = null;
        }

        /// <summary>
        /// When a drag starts, the touched placeholder is selected, unless it is already selected
        /// while the command bar or picker is up. So dragging the selected photo leaves the bar
        /// where it is.
        /// </summary>
        private void _controller_MoveStartingInsteadOfClick()
        {
            if (_currPath == null) return;
            if (_lastSelectedPath != _currPath || _currentView == ViewType.Edit)
            {
                PathSelected(_currPath);
            }
        }

        /// <summary>
        /// Each tap selects the touched placeholder; PathSelected itself treats a second tap on the
        /// selected one as closing the bar.
        /// </summary>
        private void _controller_Click()
        {
            if (_currPath == null) return;
            PathSelected(_currPath);
        }

        /// <summary>
        /// Taps that no placeholder handled fall through here and return to plain Edit, hiding the
        /// command bar. They are ignored while choosing a frame or a photo source.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_currentView == ViewType.EditGetPhoto || _currentView == ViewType.SelectFrame)
            {
                e.Handled = true;
                return;
            }
            SetView(ViewType.Edit);
        }

        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void _moveTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Highlights the tapped placeholder, points the controller at its photo and shows the
        /// command bar above it. A tap on the already selected placeholder outside Edit only goes
        /// back to Edit, so tapping twice toggles the bar.
        /// </summary>
        private void PathSelected(Path path)
        {
            var index = (int)path.Tag;
            _lastSelectedIndex = index;
            animClickImage.Stop(); // NOTE we might not have time to finish the animation, but that's fine.
            if (_lastSelectedPath != null)
            {
                if (_lastSelectedPath == path)
                {
                    // user reclicked something that's currently selected; do default behavior
                    if (_currentView != ViewType.Edit)
                    {
                        SetView(ViewType.Edit);
                        return;
                    }
                }
                else
                {
                    // make sure the last thing that was selected is un-highlighted
                    _lastSelectedPath.Opacity = 0;
                }
            }

            Storyboard.SetTarget(animClickImageOpacity, path);
            path.Opacity = 1;

            // The bar is centered over the placeholder and 4 pixels above it, clamped to the
            // screen. For bounds with left 100, width 200 and top 50: x = 100 + (200 - 152) / 2 =
            // 124, and y = 50 - 80 - 4 = -34, clamped to 0.
            var bounds = path.Data.Bounds;
            double x = bounds.Left + (bounds.Width - COMMAND_BAR_WIDTH) * 0.5;
            double y = bounds.Top - COMMAND_BAR_HEIGHT - 4;
            if (x < 0) x = 0; if (y < 0) y = 0;
            if (x > Globals.SCREEN_WIDTH - COMMAND_BAR_WIDTH) x = Globals.SCREEN_WIDTH - COMMAND_BAR_WIDTH;
            if (y > Globals.SCREEN_HEIGHT - COMMAND_BAR_HEIGHT) y = Globals.SCREEN_HEIGHT - COMMAND_BAR_HEIGHT;
            // Coming from no bar, the bar starts 40 above its target and slides down. When a bar
            // is already up, it starts from the previous target and slides to the new one.
            if (_lastSelectedPath == null || _currentView == ViewType.Edit)
            {
                transCommandBar.X = x;
                transCommandBar.Y = y - 40; // NOTE hardcoded, we want to roll down rather than up
            }
            else
            {
                transCommandBar.X = _lastX;
                transCommandBar.Y = _lastY;
            }
            _lastX = x; _lastY = y;
            _lastSelectedPath = path;
            SetTransformControllerToPathIndex(index);
            SetView(ViewType.EditWithCommandBar, x, y);
        }

        /// <summary>
        /// Hands the placeholder's CompositeTransform and its bitmap size to the controller, and
        /// seeds scale and offset without an Update callback. Scale is the displayed width over the
        /// pixel width: a 1000 pixel wide photo shown 250 wide gives 0.25. Sizes of zero or less
        /// become 1 so the division stays finite.
        /// </summary>
        private void SetTransformControllerToPathIndex(int index)
        {
            var panel = _imagePanels[index];
            var image = (Image)panel.Children[0];
            var transform = (CompositeTransform)image.RenderTransform;
            var bitmap = (WriteableBitmap)image.Source;
            var bitmapOrigWidth = bitmap.PixelWidth;
            var bitmapOrigHeight = bitmap.PixelHeight;
            if (bitmapOrigWidth <= 0) bitmapOrigWidth = 1;
            if (bitmapOrigHeight <= 0) bitmapOrigHeight = 1;
            _controller.Transform = transform;
            _controller.BitmapOrigWidth = bitmapOrigWidth;
            _controller.BitmapOrigHeight = bitmapOrigHeight;
            _controller.SetTransformValuesNoUpdate((float)(image.Width / bitmapOrigWidth), (float)transform.TranslateX, (float)transform.TranslateY);
        }

        #endregion

        #region switch views, comboboxes

        /// <summary>
        /// Moves every button from one panel to the other, resized and re-margined. Walking
        /// backward and inserting at 0 keeps their order, so a button's index is the same in both
        /// panels.
        /// </summary>
        private void SwitchButtonsAndUpdateDimensions(Panel from, Panel to, int newSize, Thickness newMargin)
        {
            int count = from.Children.Count;
            var fromChildren = from.Children;
            var toChildren = to.Children;

            for (int i = count - 1; i >= 0; --i)
            {
                var button = (Button)fromChildren[i];
                fromChildren.RemoveAt(i);
                button.Margin = newMargin;
                button.Width = newSize;
                button.Height = newSize;
                toChildren.Insert(0, button);
            }
        }

        /// <summary>
        /// Convenience overload for views that don't position the command bar.
        /// </summary>
        private void SetView(ViewType view)
        {
            SetView(view, 0, 0);
        }

        // NOTE make sure _lastSelectedPath set before calling this.
        private void SetView(ViewType view, double commandBarTranslateX, double commandBarTranslateY)
        {
            // Re-entering the same view is ignored, except for EditWithCommandBar, which is
            // re-entered to move the bar to a new placeholder.
            if (_currentView == view && _currentView != ViewType.EditWithCommandBar) return;
            switch (view)
            {
                // Back to the large frame grid: the tiles move up from the strip, the collage is
                // hidden, and the frame bitmap or control is released.
                case ViewType.SelectFrame:
                    scrollBottom.Visibility = Visibility.Collapsed;
                    SwitchButtonsAndUpdateDimensions(panelFramesBottom, panelFrames, 200, _marginLargeTile);
                    scroll.Visibility = Visibility.Visible;
                    panelView.Visibility = Visibility.Collapsed;
                    panelViewSelection.Visibility = Visibility.Collapsed;
                    imgFrame.Source = null;
                    ctlFrame.Content = null;
                    break;
                // Coming from the command bar, only the bar and the highlight are hidden; from any
                // other view, the tiles move to the bottom strip and the collage panels appear.
                case ViewType.Edit:
                    if (_currentView == ViewType.EditWithCommandBar)
                    {
                        animBar.Stop();
                        animClickImage.Stop();
                        commandBar.Visibility = Visibility.Collapsed;
                        // reset what was selected
                        if (_lastSelectedPath != null)
                            _lastSelectedPath.Opacity = 0;
                    }
                    else
                    {
                        scroll.Visibility = Visibility.Collapsed;
                        SwitchButtonsAndUpdateDimensions(panelFrames, panelFramesBottom, SMALL_TILE_WIDTH, _marginSmallTile);
                        scrollBottom.Visibility = Visibility.Visible;
                        panelView.Visibility = Visibility.Visible;
                        panelViewSelection.Visibility = Visibility.Visible;
                    }
                    break;
                case ViewType.EditWithCommandBar:
                    // Returning from the photo picker shows the bar again at its last animation
                    // target instead of the passed position; callers coming from the picker use
                    // the overload that passes 0, 0.
                    if (_currentView == ViewType.EditGetPhoto)
                    {
                        commandBarGetPhoto.Visibility = Visibility.Collapsed;
                        commandBar.Visibility = Visibility.Visible;
                        btnChoose.Focus(); // NOTE can't focus in hidden stackpanel
                        if (_lastSelectedPath != null)
                            _lastSelectedPath.Opacity = 1;
                        transCommandBar.X = animBarTX.To.Value;
                        transCommandBar.Y = animBarTY.To.Value;
                        animBar.Begin();
                    }
                    else
                    {
                        // Moving to a new target: a hidden bar is made visible at opacity 0 and an
                        // already visible one is set to 1 before animBar starts toward the new
                        // position.
                        animBar.Stop();
                        animBarTX.To = commandBarTranslateX;
                        animBarTY.To = commandBarTranslateY;
                        if (commandBar.Visibility == Visibility.Collapsed)
                        {
                            commandBar.Opacity = 0;
                            commandBar.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            commandBar.Opacity = 1;
                        }
                        if (_lastSelectedPath != null)
                            _lastSelectedPath.Opacity = 1;
                        animBar.Begin();
                        animClickImage.Begin();
                    }
                    break;
                // The photo picker replaces the bar. Its before/after images are assigned once,
                // and the recent photo buttons are refreshed on every visit.
                case ViewType.EditGetPhoto:
                    animBar.Stop();
                    commandBar.Visibility = Visibility.Collapsed;
                    if (!_getPhotoShown)
                    {
                        imgBefore.Source = Globals.MainImage.EraserOriginal.Bitmap;
                        imgAfter.Source = Globals.MainImage.CommitSurface.Bitmap;
                        _getPhotoShown = true;
                    }
                    UpdateRecentPhotos();
                    commandBarGetPhoto.Visibility = Visibility.Visible;
                    break;
                default:
                    throw new ArgumentException("Unknown view type: " + view);
            }
            _currentView = view;
        }
        #endregion

        #region open button, camera, etc. stuff

        /// <summary>
        /// Syncs the buttons of panelRecent with _differentLoadedPhotos. The first two children are
        /// left as they are, so photo t is shown by child t + 2. Existing buttons are reused,
        /// missing ones created, and surplus ones unhooked and removed from the end. With three
        /// photos and six children, children 2 to 4 are updated and child 5 is removed.
        /// </summary>
        private void UpdateRecentPhotos()
        {
            var countNew = _differentLoadedPhotos.Count;
            var panelChildren = panelRecent.Children;
            for (int t = 0; t < countNew; ++t)
            {
                var bitmap = _differentLoadedPhotos[t].Bitmap;
                if (t >= panelChildren.Count - 2)
                {
                    var button = new Button { Padding = _zeroMargin, Style=_btnfileOpsStyle };
                    button.Tag = bitmap;
                    var image = new Image { Width = 100, Height = 100, Stretch = Stretch.UniformToFill };
                    image.Source = bitmap;
                    button.Click += recentImageButton_Click;
                    button.Content = image;
                    panelChildren.Add(button);
                }
                else
                {
                    var button = (Button)panelChildren[t + 2];
                    button.Tag = bitmap;
                    ((Image)button.Content).Source = bitmap;
                }
            }
            for (int t = panelChildren.Count - 1; t >= countNew + 2; --t)
            {
                var button = (Button)panelChildren[t];
                button.Tag = null;
                button.Click -= recentImageButton_Click;
                var image = (Image)button.Content;
                image.Source = null;
                panelChildren.RemoveAt(t);
            }
        }
        /// <summary>
        /// The bitmap is already tracked, so it is passed as existing and not registered a second
        /// time.
        /// </summary>
        private void recentImageButton_Click(object sender, RoutedEventArgs e)
        {
            var bitmap = (WriteableBitmap)((Button)sender).Tag;
            SetFromBitmapAndFill(bitmap, true);
            SetView(ViewType.EditWithCommandBar);
        }

        /// <summary>
        /// Switches to another frame; tapping the current frame does nothing. The selection marker
        /// animates to the tile, and the rest runs in a later dispatcher pass. Coming from the
        /// frame grid, it also queues a scroll of the bottom strip so the tile is in view once the
        /// strip has been laid out.
        /// </summary>
        private void frameBtn_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var info = (FrameInfo)button.Tag;
            if (_currentFrameInfo == info) return;
            _currentFrameInfo = info;
            var buttonIndex = panelFramesBottom.Children.IndexOf(button);
            if (buttonIndex < 0) buttonIndex = panelFrames.Children.IndexOf(button);
            AnimateToIndex(buttonIndex);
            Dispatcher.BeginInvoke(delegate
            {
                if (_currentView == ViewType.SelectFrame)
                {
                    // Tiles whose offset is below the screen width need no scroll. Farther tiles
                    // are centered by moving the offset back by (SCREEN_WIDTH - 70) / 2, kept at 0
                    // or more.
                    _offsetToScrollTo = GetHorizontalOffset(buttonIndex);
                    if (_offsetToScrollTo < Globals.SCREEN_WIDTH)
                    {
                        _offsetToScrollTo = -1;
                    }
                    else
                    {
                        _offsetToScrollTo -= (Globals.SCREEN_WIDTH - SMALL_TILE_WIDTH) * 0.5;
                        if (_offsetToScrollTo < 0)
                            _offsetToScrollTo = 0;
                    }
                    SetView(ViewType.Edit);
                }
                SetFrameInView(info);
            });
        }

        private void scrollBottom_LayoutUpdated(object sender, EventArgs e)
        {
            // A negative offset means nothing is queued; a queued offset is applied once and then
            // cleared.
            if (_offsetToScrollTo < 0) return;
            scrollBottom.ScrollToHorizontalOffset(_offsetToScrollTo);
            _offsetToScrollTo = -1;
        }

        double _offsetToScrollTo = -1;

        /// <summary>
        /// Left edge of strip tile index: the left margin plus index steps of tile width and both
        /// margins, i.e. 12 + index × 82. Index 3 gives 258.
        /// </summary>
        private double GetHorizontalOffset(int index)
        {
            return _marginSmallTile.Left + index * (SMALL_TILE_WIDTH + _marginSmallTile.Left + _marginSmallTile.Right);
        }

        private void AnimateToIndex(int index)
        {
            animSelectTrans.To = GetHorizontalOffset(index);
            animSelect.Begin();
        }

        /// <summary>
        /// Shows a frame and rebuilds the collage for it. Code-built frames are created once and
        /// cached on the FrameInfo along with their geometry, then shown through ctlFrame; bitmap
        /// frames are decoded into imgFrame and set the frame size. The frame is then scaled to fit
        /// the viewport and centered, and the first placeholder becomes the controller's target
        /// without showing the command bar.
        /// </summary>
        private void SetFrameInView(FrameInfo info)
        {
            var path = info.BasePathOrPng;
            if (path == null)
            {
                if (info.Frame == null)
                {
                    info.Frame = (IFrameOrCollage)Activator.CreateInstance(info.FrameType);
                    info.Placeholders = info.Frame.CreatePlaceholders(info.Width, info.Height);
                    info.SelectionClips = info.Frame.CreateSelectionClips(info.Width, info.Height);
                }
                imgFrame.Source = null;
                imgFrame.Visibility = Visibility.Collapsed;
                ctlFrame.Visibility = Visibility.Visible;
                ctlFrame.Content = info.Frame.GetControl();
            }
            else
            {
                ctlFrame.Content = null;
                ctlFrame.Visibility = Visibility.Collapsed;
                imgFrame.Visibility = Visibility.Visible;
                WriteableBitmap bitmap;
                if (path.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                {
                    var pngInfo = Application.GetResourceStream(new Uri(path, UriKind.Relative));
                    using (pngInfo.Stream) // force release
                    {
                        bitmap = new WriteableBitmap(1, 1);
                        bitmap.SetSource(pngInfo.Stream);
                    }
                }
                else
                {
                    // apply the mask as premultiplied alpha to the frame bitmap;
                    // fully masked pixels become transparent
                    var bitmapInfo = Application.GetResourceStream(new Uri(path + ".jpg", UriKind.Relative));
                    var maskInfo = Application.GetResourceStream(new Uri(path + "mask.jpg", UriKind.Relative));
                    using (bitmapInfo.Stream) // force release
                    {
                        bitmap = new WriteableBitmap(1, 1);
                        bitmap.SetSource(bitmapInfo.Stream);
                    }
                    WriteableBitmap mask;
                    using (maskInfo.Stream)// force release
                    {
                        mask = new WriteableBitmap(1, 1);
                        mask.SetSource(maskInfo.Stream);
                    }
                    var bitmapPixels = bitmap.Pixels;
                    var maskPixels = mask.Pixels;
                    var len = bitmapPixels.Length;
                    // Combines frame and mask pixel by pixel, reading the mask's low byte. A value
                    // of 0 or 1 keeps the pixel, 255 makes it fully transparent, and any other
                    // value m gives alpha 255 - m with the color channels premultiplied.
                    // Multiplying by 0x8081 and shifting right by 23 is an integer approximation
                    // of dividing by 255: for channel 255 and alpha 128 the result is 128.
                    for (int t = 0; t < len; ++t)
                    {
                        var a = maskPixels[t] & 0xff;
                        if (a <= 1)
                            continue;
                        if (a == 255)
                        {
                            bitmapPixels[t] = 0;
                            continue;
                        }
                        a = 255 - a;
                        var cp = bitmapPixels[t];
                        int r = (byte)(cp >> 16);
                        int g = (byte)(cp >> 8);
                        int b = (byte)(cp >> 0);
                        r = (r * a * 0x8081) >> (7 + 16);
                        g = (g * a * 0x8081) >> (7 + 16);
                        b = (b * a * 0x8081) >> (7 + 16);
                        bitmapPixels[t] = (a << 24) | (r << 16) | (g << 8) | b;
                    }
                    mask = null;
                }
                // Bitmap frames take their size from the bitmap, overriding any Width and Height
                // in the catalogue.
                info.Width = bitmap.PixelWidth;
                info.Height = bitmap.PixelHeight;
                imgFrame.Source = bitmap;
            }
            if (info.Placeholders == null)
                info.Placeholders = new Geometry[] { new RectangleGeometry { Rect = new Rect(0, 0, info.Width, info.Height) } };
            if (info.SelectionClips == null)
                info.SelectionClips = new Geometry[] { new RectangleGeometry { Rect = new Rect(0, 0, info.Width, info.Height) } };

            // Uniform fit into the viewport, centered. For a 480 by 600 viewport and a 960 by 720
            // frame, the scale is min(600/720, 480/960) = 0.5, the frame shows at 480 by 360, and
            // the origin is (0, 120).
            double computedWidth = _frameViewport.Width, computedHeight = _frameViewport.Height;
            double scaleToHeight = computedHeight / info.Height, scaleToWidth = computedWidth / info.Width;
            var scale = Math.Min(scaleToHeight, scaleToWidth);

            double frameWidthOnScreen = info.Width * scale;
            double frameHeightOnScreen = info.Height * scale;
            _frameScreenWidth = frameWidthOnScreen;
            _frameXOrigin = ImageMath.RobustRound((computedWidth - frameWidthOnScreen) * 0.5);
            _frameYOrigin = ImageMath.RobustRound((computedHeight - frameHeightOnScreen) * 0.5);
            // Edge cases: very thin picture, narrow frame
            if (frameWidthOnScreen < 1) frameWidthOnScreen = 1;

            rectClipViewToFrame.Rect = new Rect(_frameXOrigin, _frameYOrigin, frameWidthOnScreen, frameHeightOnScreen);
            // move inner contents of collage to border of frame
            _frameTransform.TranslateX = _frameXOrigin;
            _frameTransform.TranslateY = _frameYOrigin;
            _frameTransform.ScaleX = scale;
            _frameTransform.ScaleY = scale;
            // The controller turns touch positions on the screen into the photos' translations,
            // which are relative to Row 1 (94 below the top, see btnSave_Click), not to the frame.
            _controller.FrameXOrigin = 0;
            _controller.FrameYOrigin = 94;
            // Code-built frames lay out their own control at frame size and need the same scale
            // and origin to line up with the placeholders.
            if (info.Frame != null)
            {
                var control = info.Frame.GetControl();
                control.Width = info.Width;
                control.Height = info.Height;
                info.Frame.SetDisplayTransform(scale, _frameXOrigin, _frameYOrigin);
            }
            SetImagePanels(info, _frameTransform);
            _lastSelectedIndex = 0;
            _lastSelectedPath = (Path)panelViewSelection.Children[0];
            // set locals to be first image size
            SetTransformControllerToPathIndex(0);
        }

        private void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region navigated to/away stuff

        /// <summary>
        /// Returns early when Globals reports fast app switching. Otherwise it enables the XNA
        /// pinch gestures and listens to raw touch frames, which Touch_FrameReported forwards to
        /// the controller.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (Globals.GetIsFastAppSwitchingAndReset()) return;

            base.OnNavigatedTo(e);
            TouchPanel.EnabledGestures = GestureType.Pinch | GestureType.PinchComplete;
            System.Windows.Input.Touch.FrameReported += new System.Windows.Input.TouchFrameEventHandler(Touch_FrameReported);
        }

        /// <summary>
        /// Stops all storyboards and points animClickImageOpacity at a throwaway Rectangle so it no
        /// longer targets a selection Path, then turns gestures off and detaches the touch handler.
        /// Removing with a new delegate works because delegates with the same target and method
        /// compare equal.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            if (Globals.IsFastAppSwitchingUri(e.Uri)) return;

            animClickImage.Stop();
            Storyboard.SetTarget(animClickImageOpacity, new Rectangle());
            animBar.Stop();
            animSelect.Stop();
            base.OnNavigatingFrom(e);
            TouchPanel.EnabledGestures = GestureType.None;
            System.Windows.Input.Touch.FrameReported -= new System.Windows.Input.TouchFrameEventHandler(Touch_FrameReported);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (Globals.IsFastAppSwitchingUri(e.Uri)) return;

            base.OnNavigatedFrom(e);
        }

        private bool _isSaveVisible;

        /// <summary>
        /// Back steps out one level: command bar to Edit, photo picker to command bar, and an open
        /// save dialog is closed. In plain Edit it opens the save dialog instead of leaving; only
        /// from the frame grid does back navigate away.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (_currentView == ViewType.SelectFrame)
            {
                base.OnBackKeyPress(e);
                return;
            }
            if (_currentView == ViewType.EditWithCommandBar)
            {
                SetView(ViewType.Edit);
                e.Cancel = true;
                return;
            }
            if (_currentView == ViewType.EditGetPhoto)
            {
                SetView(ViewType.EditWithCommandBar);
                e.Cancel = true;
                return;
            }
            if (_isSaveVisible)
            {
                ShowSaveDialog(false);
                e.Cancel = true; return;
            }
            ShowSaveDialog(true);
            e.Cancel = true;
        }
        #endregion

        /// <summary>
        /// Skipped while the photo picker is open, so pinches don't move the selected photo behind
        /// it.
        /// </summary>
        private void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            if (_currentView == ViewType.EditGetPhoto) return;
            _controller.ProcessTouchGestures();
        }

        /// <summary>
        /// Mirrors the selected photo. The pixels are flipped in place, so the bitmap is cloned
        /// first when it is one of the main image's surfaces, or when the same picked photo fills
        /// more than one placeholder of the current frame. Otherwise the bitmap itself changes and
        /// every view of it, including its recent-photo button, shows the flip. The result is
        /// recorded as existing, so a clone is not added to the recycle list.
        /// </summary>
        private void btnFlipH_Click(object sender, RoutedEventArgs e)
        {
            if (_lastSelectedIndex < 0) throw new ArgumentException("btnFlipH_Click: _lastSelectedIndex is " + _lastSelectedIndex);
            var panel = _imagePanels[_lastSelectedIndex];
            var image = (Image)panel.Children[0];
            var src = (WriteableBitmap)image.Source;
            var cloned = false;
            if (src == Globals.MainImage.CommitSurface.Bitmap)
            {
                src = ((SilverlightBitmap)Globals.MainImage.CommitSurface.Clone()).Bitmap;
                cloned = true;
            }
            else if (src == Globals.MainImage.EraserOriginal.Bitmap)
            {
                src = ((SilverlightBitmap)Globals.MainImage.EraserOriginal.Clone()).Bitmap;
                cloned = true;
            }
            else
            {
                foreach (var bit in _differentLoadedPhotos)
                {
                    if (src == bit.Bitmap)
                    {
                        var maxPhotos = _currentFrameInfo.Placeholders.Length;
                        var found = 0;
                        for (int t = 0; t < maxPhotos; ++t)
                        {
                            if (_loadedPhotos[t] == src)
                            {
                                ++found;
                            }
                        }
                        if (found > 1)
                        {
                            src = GenericHelper.Copy(bit.Bitmap);
                            src.Invalidate();
                            cloned = true;
                        }
                        break;
                    }
                }
            }

            BitmapHelper.FlipHorizontal(src.Pixels, src.PixelWidth, src.PixelHeight);
            src.Invalidate();
            // Only a clone needs assigning; an in-place flip already shows through the same bitmap
            // after Invalidate.
            if (cloned)
                image.Source = src;
            SetLoadedPhoto(src, _lastSelectedIndex, true);
        }

		private void btnChoose_Click(object sender, RoutedEventArgs e)
		{
            SetView(ViewType.EditGetPhoto);
        }

        /// <summary>
        /// Opens the library chooser with the camera option and stores the time for the
        /// quick-cancel check. An InvalidOperationException from Show is swallowed and nothing
        /// opens.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            var task = new PhotoChooserTask();
            task.Completed += PhotoChooserTask_Completed;
            task.ShowCamera = true;
            try
            {
                _photoChooserStarted = DateTime.Now;
                task.Show();
            }
            catch (InvalidOperationException)
            {
                return;
            }
        }

		/// <summary>
		/// Same flow as Open_Click, using the camera task.
		/// </summary>
		private void Camera_Click(object sender, RoutedEventArgs e)
		{
            var task = new CameraCaptureTask();
            task.Completed += CameraCaptureTask_Completed;
            try
            {
                _photoChooserStarted = DateTime.Now;
                task.Show();
            }
            catch (InvalidOperationException)
            {
                return;
            }
        }

        /// <summary>
        /// Both task handlers detach themselves from their task, then share CaptureTask_Completed.
        /// </summary>
        void CameraCaptureTask_Completed(object sender, PhotoResult e)
        {
            ((CameraCaptureTask)sender).Completed -= CameraCaptureTask_Completed;
            CaptureTask_Completed(sender, e);
        }

        void PhotoChooserTask_Completed(object sender, PhotoResult e)
        {
            ((PhotoChooserTask)sender).Completed -= PhotoChooserTask_Completed;
            CaptureTask_Completed(sender, e);
        }

        /// <summary>
        /// Returns to the command bar whatever the outcome. An error shows a message only when it
        /// is an InvalidOperationException. A chosen photo is decoded into the selected
        /// placeholder, and a cancel less than a second after Show is taken as the chooser being
        /// blocked and shows the same message.
        /// </summary>
        void CaptureTask_Completed(object sender, PhotoResult e)
        {
            SetView(ViewType.EditWithCommandBar);
            if (e.Error != null)
            {
                if (e.Error is InvalidOperationException)
                {
                    MessageBox.Show("The Zune software is running and prevents opening pictures. Please close Zune or disconnect the phone from your computer and try again.", "Information", MessageBoxButton.OK);
                }
                return;
            }

            if (e.TaskResult == TaskResult.OK)
            {
                using (var stream = e.ChosenPhoto)
                {
                    SetFromImageSource(stream);
                }
            }
            else if (e.TaskResult == TaskResult.Cancel && DateTime.Now - _photoChooserStarted < TimeSpan.FromSeconds(1))
            {
                // NOTE extremely hacky, but it seems that if you have Zune running and selecting from picture library
                // (from both frame OR collage -- similar dialog in both) it immeditately
                // returns with TaskResult.Cancel
                MessageBox.Show("The Zune software is running and prevents opening pictures. Please close Zune or disconnect the phone from your computer and try again.", "Information", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Decoded photos are new, so they are registered in the recycle list.
        /// </summary>
        private void SetFromImageSource(Stream source)
        {
            var bitmap = Globals.DecodeImage(source);
            SetFromBitmapAndFill(bitmap, false);
        }

        /// <summary>
        /// Puts a bitmap in the selected placeholder with rotation reset, records it in
        /// SetLoadedPhoto, and has the controller fit it to the placeholder's bounds. The
        /// controller's Transform must already belong to this placeholder, as
        /// SetTransformControllerToPathIndex arranges. Throws when nothing is selected.
        /// </summary>
        private void SetFromBitmapAndFill(WriteableBitmap bitmap, bool isExisting)
        {
            if (_lastSelectedIndex < 0) throw new ArgumentException("SetFromBitmapAndFill: _lastSelectedIndex is " + _lastSelectedIndex);
            var panel = _imagePanels[_lastSelectedIndex];
            var image = (Image)panel.Children[0];
            image.Source = bitmap;
            var transform = (CompositeTransform)image.RenderTransform;
            transform.Rotation = 0;

            var clip = _currentFrameInfo.Placeholders[_lastSelectedIndex];
            SetLoadedPhoto(bitmap, _lastSelectedIndex, isExisting);
            _controller.BitmapOrigWidth = bitmap.PixelWidth;
            _controller.BitmapOrigHeight = bitmap.PixelHeight;
            _controller.Fill(clip.Bounds, false);
        }
        #region save modal dialog/navigate away

        /// <summary>
        /// Closes the dialog and the selection, then renders LayoutRoot into a bitmap at full frame
        /// size by undoing the display transform, including the 94 pixel row offset. With scale 0.5
        /// and origin (0, 120), the render uses scale 2 and translation (0, -428), so the frame's
        /// top-left maps to (0, 0). The result replaces the main image before the page is left.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ShowSaveDialog(false);
            SetView(ViewType.Edit);
            var output = new WriteableBitmap(_currentFrameInfo.Width, _currentFrameInfo.Height);

            var inverseScale = 1 / _frameTransform.ScaleX;
            var transform = new CompositeTransform
            {
                ScaleX = inverseScale,
                ScaleY = inverseScale,
                TranslateX = -_frameTransform.TranslateX * inverseScale,
                TranslateY = -(_frameTransform.TranslateY + 94) * inverseScale
            };

            output.Render(LayoutRoot, transform);
            output.Invalidate();
            Globals.MainImage.SetNewImage(output, "Frame");
            // Dropping the local and collecting lets the large render bitmap's memory be reclaimed
            // before navigation.
            output = null;
            GC.Collect();
            NavigateAway();
        }

        /// <summary>
        /// From the frame grid, discard leaves the page; while editing, it returns to the grid
        /// instead.
        /// </summary>
        private void btnDiscard_Click(object sender, RoutedEventArgs e)
        {
            if (_currentView == ViewType.SelectFrame)
            {
                NavigateAway();
                return;
            }
            ShowSaveDialog(false);
            SetView(ViewType.SelectFrame);
            // The discarded frame is forgotten, or tapping it again would be taken for a second
            // tap on the current frame and do nothing.
            _currentFrameInfo = null;
        }

        private void btnSaveCancel_Click(object sender, RoutedEventArgs e)
        {
            ShowSaveDialog(false);
        }

        /// <summary>
        /// Ignores calls that don't change visibility; when the dialog is shown, focus moves to the
        /// save button.
        /// </summary>
        private void ShowSaveDialog(bool show)
        {
            if (show == _isSaveVisible) return;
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
        /// Goes back when there is history, otherwise navigates to the main page.
        /// </summary>
        private void NavigateAway()
        {
            if (NavigationService.CanGoBack)
		        NavigationService.GoBack();
	        else
		        Globals.NavigateSafe(this.NavigationService, Globals.MainPageUri);
        }
        #endregion

        #region get photo handles

		/// <summary>
		/// Puts the main image's EraserOriginal or CommitSurface bitmap into the selected
		/// placeholder; both are known bitmaps, so neither enters the recycle list.
		/// </summary>
		private void btnBefore_Click(object sender, RoutedEventArgs e)
		{
            SetFromBitmapAndFill(Globals.MainImage.EraserOriginal.Bitmap, true);
            SetView(ViewType.EditWithCommandBar);
        }

		private void btnAfter_Click(object sender, RoutedEventArgs e)
		{
            SetFromBitmapAndFill(Globals.MainImage.CommitSurface.Bitmap, true);
            SetView(ViewType.EditWithCommandBar);
        }

        #endregion

        /// <summary>
        /// Entry of _differentLoadedPhotos: a picked bitmap, and whether no current placeholder
        /// shows it, which lets SetLoadedPhoto reuse the entry.
        /// </summary>
        private class BitmapInfo
        {
            public WriteableBitmap Bitmap;
            public bool CanOverwrite;
        }
    }

}
