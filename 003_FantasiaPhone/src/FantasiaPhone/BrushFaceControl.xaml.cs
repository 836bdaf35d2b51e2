/*
 * Builds a horizontally scrolling strip of selectable brush faces inside panel: one thumbnail
 * border for each smudge brush index 0 to 13, with a white ellipse (radial) and a white square
 * (rectangle) inserted right after index 0, so 16 borders in all. Each border's Tag holds its
 * BrushFaceType, and the highlighted border (_lastBorder, painted with the accent brush) follows
 * _faceType. When the brush bitmaps are already loaded, the constructor builds the whole strip;
 * otherwise one thumbnail is added per rendering frame. A tap selects a face and raises
 * FaceTypeChanged unless the touch turned into a drag, and setting FaceType from code highlights
 * and scrolls to the matching border.
 */
using Fantasia.Brushes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;
namespace FantasiaPhone
{
    public partial class BrushFaceControl : UserControl
    {
        /// <summary>
        /// Raised after a tap selects a face, and after FaceType is set to a new value even when no
        /// border with that tag exists yet.
        /// </summary>
        public event NotificationHandler FaceTypeChanged;
        /// <summary>
        /// Index of the next smudge thumbnail to add in the per-frame build; it reaches 14 when the
        /// strip is complete.
        /// </summary>
        int _brushesDone;
        Brush _fill;
        /// <summary>
        /// The currently highlighted border; its background is reset to transparent before another
        /// border is highlighted, so at most one face shows the accent color.
        /// </summary>
        Border _lastBorder;
        Brush _transparent;
        Thickness _brushFaceThumbnailMargin;
        /// <summary>
        /// Smudge indices that get a caption under their thumbnail; indices not listed here show
        /// the bare image.
        /// </summary>
        Dictionary<int, string> _brushNames = new Dictionary<int, string>()
        {
            {0, "default"},
            {1, "cloud"},
            {2, "frost"},
            {5, "spike"},
            {12, "glass"}
        };
        bool _showSmudgeFaceNames;
        /// <summary>
        /// Set once a manipulation delta arrives after ManipulationStarted, so the following
        /// button-up is treated as part of a drag or scroll and not as a selection.
        /// </summary>
        bool _manipulationDeltaStarted;

        public BrushFaceControl()
        {
            _transparent = new SolidColorBrush(Colors.Transparent);
            _brushFaceThumbnailMargin = new Thickness(6, 6, 6, 6);
            InitializeComponent();

            // The accent brush serves both as the selected border's background and as the caption
            // text color.
            _fill = (Brush)Application.Current.Resources["PhoneAccentBrush"];

            if (Globals.Bitmaps.AllBrushesLoaded)
            {
                for (int i = 0; i < 14; i++)
                {
                    // Radial and rectangle are inserted before thumbnail 1, giving the order
                    // smudge 0, radial, rectangle, smudge 1 … smudge 13. Each shape is 42 wide and
                    // tall plus a 6,9,6,9 margin, which makes it 54 by 60, matching the 60-tall
                    // thumbnail cells (48 plus 6 on each side).
                    if (i == 1)// radial, rectangle
                    {
                        Ellipse ellipse = new Ellipse 
                        { 
                            Width = 42, 
                            Height = 42,
                            Fill = new SolidColorBrush(Colors.White),
                            Margin = new Thickness(6, 9, 6, 9),
                        };
                        Border border = new Border() 
                        { 
                            VerticalAlignment = System.Windows.VerticalAlignment.Top, 
                            Tag = BrushFaceType.Radial, 
                            Background = _transparent, 
                            Child = ellipse, 
                        };
                        border.MouseLeftButtonUp += new MouseButtonEventHandler(Element_MouseLeftButtonUp);
                        border.ManipulationStarted += new System.EventHandler<ManipulationStartedEventArgs>(Element_ManipulationStarted);
                        border.ManipulationDelta += new System.EventHandler<ManipulationDeltaEventArgs>(Element_ManipulationDelta);
                        panel.Children.Add(border);
                        // Each border is checked as it is added, so a FaceType set before the
                        // border existed still gets highlighted once it appears.
                        SelectBorderIfFaceMatches(border);

                        Rectangle rectangle = new Rectangle()
                        {
                            Width = 42,
                            Height = 42,
                            Fill = ellipse.Fill,
                            Margin = new Thickness(6, 9, 6, 9),
                        };
                        border = new Border() 
                        { 
                            VerticalAlignment = System.Windows.VerticalAlignment.Top, 
                            Tag = BrushFaceType.Rectangle, 
                            Background = _transparent, 
                            Child = rectangle, 
                        };
                        border.MouseLeftButtonUp += new MouseButtonEventHandler(Element_MouseLeftButtonUp);
                        border.ManipulationStarted += new System.EventHandler<ManipulationStartedEventArgs>(Element_ManipulationStarted);
                        border.ManipulationDelta += new System.EventHandler<ManipulationDeltaEventArgs>(Element_ManipulationDelta);
                        panel.Children.Add(border);
                        SelectBorderIfFaceMatches(border);
                    }

                    Image element = new Image
                    {
                        Source = Globals.Bitmaps.GetBrush(i).Thumbnail,
                        Stretch = Stretch.Fill,
                        Width = 48,
                        Height = 48,
                        Margin = _brushFaceThumbnailMargin,
                    };

                    // Smudge tags combine the SmudgeBrush flag with the index by bitwise OR, so
                    // index 5 becomes SmudgeBrush | 5; FaceType matching compares against this
                    // exact value.
                    Border border1 = new Border() 
                    { 
                        Tag = (BrushFaceType)((int)BrushFaceType.SmudgeBrush | i),
                        Background = _transparent,
                    };
                    border1.MouseLeftButtonUp += new MouseButtonEventHandler(Element_MouseLeftButtonUp);
                    border1.ManipulationStarted += new System.EventHandler<ManipulationStartedEventArgs>(Element_ManipulationStarted);
                    border1.ManipulationDelta += new System.EventHandler<ManipulationDeltaEventArgs>(Element_ManipulationDelta);

                    string name;
                    // Named faces sit in a 60 by 60 canvas with the caption at top 57 as the
                    // canvas's second child; ShowSmudgeFaceNames depends on that child order.
                    if (_brushNames.TryGetValue(i, out name))
                    {
                        Canvas c = new Canvas
                        {
                            Width = 60,
                            Height = 60,
                        };
                        c.Children.Add(element);
                        TextBlock textBlock = new TextBlock()
                        {
                            Text = name,
                            FontSize = 12,
                            Width = 60,
                            TextAlignment = TextAlignment.Center,
                            Foreground = _fill,
                        };
                        if (!_showSmudgeFaceNames) textBlock.Visibility = Visibility.Collapsed;
                        Canvas.SetTop(textBlock, 57);
                        c.Children.Add(textBlock);
                        border1.Child = c;
                    }
                    else
                        border1.Child = element;

                    panel.Children.Add(border1);
                    SelectBorderIfFaceMatches(border1);
                }
            }
            else
            {
                // The bitmaps are not ready yet, so CompositionTarget_Rendering adds the
                // thumbnails one per frame.
                CompositionTarget.Rendering += new System.EventHandler(CompositionTarget_Rendering);
            }
        }
        public bool ShowSmudgeFaceNames 
        {
            get 
            {
                return _showSmudgeFaceNames;
            }
            set 
            {
                // Only canvases hold captions, so borders with a bare image are skipped, and child
                // index 1 is the caption. The foreach cast requires every child of panel to be a
                // Border.
                if (_showSmudgeFaceNames == value) return;
                _showSmudgeFaceNames = value;

                Visibility visibility;
                if (_showSmudgeFaceNames) visibility = Visibility.Visible; 
                else visibility = Visibility.Collapsed;

                foreach (Border child in panel.Children)
                {
                    Canvas c = child.Child as Canvas;
                    if (c != null)
                    {
                        c.Children[1].Visibility = visibility;
                    }
                }
            }
        }
        /// <summary>
        /// Per-frame build step: it adds smudge thumbnail _brushesDone and then advances the
        /// counter. Right after thumbnail 0, when the counter becomes 1, it adds the radial and
        /// rectangle faces, giving the same order as the constructor.
        /// </summary>
        void CompositionTarget_Rendering(object sender, System.EventArgs e)
        {
            Image element = new Image
            {
                Source = Globals.Bitmaps.GetBrush(_brushesDone).Thumbnail,
                Stretch = Stretch.Fill,
                Width = 48,
                Height = 48,
                Margin = _brushFaceThumbnailMargin,
            };
            Border border = new Border() 
            { 
                VerticalAlignment = System.Windows.VerticalAlignment.Top, 
                Tag = (BrushFaceType)((int)BrushFaceType.SmudgeBrush | _brushesDone), 
                Background = _transparent,
            };
            border.MouseLeftButtonUp += new MouseButtonEventHandler(Element_MouseLeftButtonUp);
            border.ManipulationStarted += new System.EventHandler<ManipulationStartedEventArgs>(Element_ManipulationStarted);
            border.ManipulationDelta += new System.EventHandler<ManipulationDeltaEventArgs>(Element_ManipulationDelta);

            string name;
            if (_brushNames.TryGetValue(_brushesDone, out name))
            {
                Canvas c = new Canvas
                {
                    Width = 60,
                    Height = 60
                };
                c.Children.Add(element);
                TextBlock textBlock = new TextBlock()
                {
                    Text = name,
                    FontSize = 12,
                    Width = 60,
                    TextAlignment = TextAlignment.Center,
                    Foreground = _fill,
                };
                if (!_showSmudgeFaceNames) textBlock.Visibility = Visibility.Collapsed;
                Canvas.SetTop(textBlock, 57);
                c.Children.Add(textBlock);
                border.Child = c;
            }
            else
                border.Child = element;

            panel.Children.Add(border);
            SelectBorderIfFaceMatches(border);

            _brushesDone++;

            if (_brushesDone == 1)// radial, rectangle
            {
                Ellipse ellipse = new Ellipse
                {
                    Width = 42,
                    Height = 42,
                    Fill = new SolidColorBrush(Colors.White),
                    Margin = new Thickness(6, 9, 6, 9),
                };

                border = new Border() 
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    Tag = BrushFaceType.Radial,
                    Background = _transparent, 
                    Child = ellipse, 
                };
                border.MouseLeftButtonUp += new MouseButtonEventHandler(Element_MouseLeftButtonUp);
                border.ManipulationStarted += new System.EventHandler<ManipulationStartedEventArgs>(Element_ManipulationStarted);
                border.ManipulationDelta += new System.EventHandler<ManipulationDeltaEventArgs>(Element_ManipulationDelta);
                panel.Children.Add(border);
                SelectBorderIfFaceMatches(border);

                Rectangle rectangle = new Rectangle
                {
                    Width = 42,
                    Height = 42,
                    Fill = ellipse.Fill,
                    Margin = new Thickness(6, 9, 6, 9),
                };

                border = new Border() 
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    Tag = BrushFaceType.Rectangle,
                    Background = _transparent, 
                    Child = rectangle, 
                };
                border.MouseLeftButtonUp += new MouseButtonEventHandler(Element_MouseLeftButtonUp);
                border.ManipulationStarted += new System.EventHandler<ManipulationStartedEventArgs>(Element_ManipulationStarted);
                border.ManipulationDelta += new System.EventHandler<ManipulationDeltaEventArgs>(Element_ManipulationDelta);
                panel.Children.Add(border);
                SelectBorderIfFaceMatches(border);
            }

            if (_brushesDone >= 14)
            {
                // Removing a newly created delegate works because delegates compare equal by
                // target and method, so this unsubscribes after the 14th thumbnail.
                CompositionTarget.Rendering -= new System.EventHandler(CompositionTarget_Rendering);
            }
        }
        void Element_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            _manipulationDeltaStarted = true;
        }
        void Element_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            _manipulationDeltaStarted = false;
        }
        /// <summary>
        /// Selects the tapped border: it clears the previous highlight, paints this border with the
        /// accent brush, copies its Tag into _faceType and raises FaceTypeChanged. Unlike the
        /// FaceType setter, it does not scroll, and it raises the event even when the same face is
        /// tapped again.
        /// </summary>
        void Element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_manipulationDeltaStarted)
            {
                return;
            }
            if (_lastBorder != null) _lastBorder.Background = _transparent;
            _lastBorder = (Border)sender;
            _lastBorder.Background = _fill;
            _faceType = (BrushFaceType)_lastBorder.Tag;
            if (FaceTypeChanged != null) FaceTypeChanged();
        }
        BrushFaceType _faceType;
        public BrushFaceType FaceType 
        {
            get { return _faceType; }
            set 
            {
                // Returning on an unchanged value keeps FaceTypeChanged from firing for it.
                if (_faceType == value) return;
                _faceType = value;

                // Only the first border with a matching tag is highlighted. If none matches, for
                // example while the strip is still being built, the old highlight stays and
                // SelectBorderIfFaceMatches picks up the new face when its border is added.
                foreach (Border border in panel.Children)
                {
                    if ((BrushFaceType)border.Tag == _faceType)
                    {
                        if (_lastBorder != null) _lastBorder.Background = _transparent;
                        _lastBorder = border;
                        _lastBorder.Background = _fill;
                        ScrollTo(border);
                        break;
                    }
                }

                if (FaceTypeChanged != null) FaceTypeChanged();
            }
        }
        public void ScrollTo(Border border)
        {
            // Scrolling is skipped while the control is collapsed, and any exception from
            // measuring or scrolling is swallowed, leaving the scroll position as it was.
            if (Visibility == System.Windows.Visibility.Collapsed) return;
            try
            {
                scroll.ScrollToHorizontalOffset(GetHorizontalOffset(border, scroll));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the scroll offset that brings the child's right edge to the viewport's right
        /// edge, clamped at 0. Example: offset 100, child right at 500 in viewport coordinates and
        /// a viewport 480 wide give 100 + (500 − 480) = 120, while a child whose right edge is at
        /// 200 gives 100 − 280 = −180, clamped to 0.
        /// </summary>
        private double GetHorizontalOffset(FrameworkElement child, ScrollViewer scrollViewer)
        {
            GeneralTransform gt = child.TransformToVisual(scrollViewer);
            Point childTopLeft = gt.Transform(new Point(child.Margin.Left, child.Margin.Top));
            Rect rect = new Rect(childTopLeft, child.RenderSize);

            double horizontalOffset = scrollViewer.HorizontalOffset + (rect.Right - scrollViewer.ViewportWidth);
            return horizontalOffset < 0 ? 0 : horizontalOffset;
        }
        /// <summary>
        /// Highlights and scrolls to the border when its tag equals the current face type; the
        /// constructor and the per-frame build call this for each border they add.
        /// </summary>
        private void SelectBorderIfFaceMatches(Border border)
        {
            if ((BrushFaceType)border.Tag == _faceType)
            {
                if (_lastBorder != null) _lastBorder.Background = _transparent;
                _lastBorder = border;
                _lastBorder.Background = _fill;
                this.ScrollTo(border);
            }
        }
    }
}
