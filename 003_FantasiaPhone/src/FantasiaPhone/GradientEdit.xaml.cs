/*
 * A user control for editing a color gradient as draggable marks on a horizontal bar. Gradients,
 * gradBrush.GradientStops and panelMarks.Children are kept parallel by index, and each mark's Tag
 * holds that index. Pressing empty bar space places a temporary mark that follows the pointer and
 * is committed on release. A short tap on a mark selects it and raises RequestColorPicker, a
 * sideways drag moves it, and a downward drag past a threshold removes it. After edits,
 * ValueChanged reports the list, and RecreateGradients must be called after Gradients is replaced
 * from outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;

namespace FantasiaPhone
{
    public partial class GradientEdit : UserControl
    {
        /// <summary>
        /// Kept index-parallel with gradBrush's stops and panelMarks' children; after assigning or
        /// refilling it from outside, call RecreateGradients to rebuild the other two.
        /// </summary>
        public List<Fantasia.Imaging.GradientInfo> Gradients = new List<Fantasia.Imaging.GradientInfo>();
        /// <summary>
        /// Pixel width of the bar, used to map x positions to stop offsets from 0 to 1 and back.
        /// </summary>
        const int TotalWidth = 387;
        /// <summary>
        /// Checked only when a press on the bar starts an add; further presses do nothing once this
        /// many stops exist.
        /// </summary>
        const int MAX_GRADIENT_STOPS = 60;
        #region gesture stuff
        /// <summary>
        /// A press on a mark becomes a move once it is held longer than 400 ms or the pointer
        /// travels more than 16 px on either axis; otherwise the release counts as a tap.
        /// </summary>
        DateTime _timeDown = DateTime.MinValue;
        TimeSpan _moveTimeThreshold = TimeSpan.FromMilliseconds(400);
        const int SLICE_THRESHOLD_PIXELS = 16;
        /// <summary>
        /// Downward drag in pixels beyond which the mark is removed.
        /// </summary>
        const int DELETE_THRESHOLD = 88;
        #endregion
        public string Title;
        public bool AutoSelectOnAdd;
        public delegate void ValueChangedHandler(GradientEdit sender, List<Fantasia.Imaging.GradientInfo> gradient);
        /// <summary>
        /// Raised whenever a mark becomes selected: by a tap, by auto-select after an add, or by
        /// reselection after the selected mark is removed.
        /// </summary>
        public event System.EventHandler RequestColorPicker;
        public event ValueChangedHandler ValueChanged;
        /// <summary>
        /// True while a press on a mark is in progress, so the bar's own handlers do not also start
        /// adding a mark.
        /// </summary>
        bool _isOnMark = false;
        GradientMark _selectedMark = null;
        bool _isMoving = false;
        /// <summary>
        /// Gap in pixels between the mark's left edge and the press point; it shrinks by one per
        /// move so the mark slides under the pointer instead of jumping.
        /// </summary>
        int _moveOffset = 0;
        Point _posDown = new Point();
        /// <summary>
        /// The mark being placed by a press on the bar; null when no add is under way.
        /// </summary>
        GradientMark _tempMark;
        Fantasia.FastRandom _random = new Fantasia.FastRandom();
        TutorialGradientEditor _tutorial = null;

        /// <summary>
        /// The tutorial overlay is shown only while the Globals flag is false, and the flag is set
        /// at once, so later editors skip it.
        /// </summary>
        public GradientEdit()
        {
            InitializeComponent();
            if (!Globals.TutorialGradientShown) {
                Globals.TutorialGradientShown = true;
                _tutorial = new TutorialGradientEditor();
                _tutorial.MouseLeftButtonDown += new MouseButtonEventHandler(tutorial_MouseLeftButtonDown);
                LayoutRoot.Children.Add(_tutorial);
            }
        }
        void tutorial_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Guards against further clicks after the overlay has already been removed.
            if (_tutorial == null) return;
            _tutorial.EndAnims();
            LayoutRoot.Children.Remove(_tutorial);
            _tutorial = null;
        }





        public void RecreateGradients()
        {
            var stops = gradBrush.GradientStops;
            var marks = panelMarks.Children;
            // Stops and marks are rebuilt from Gradients, with each mark's Tag set to its list
            // index; the old marks go, and the selection with them.
            stops.Clear();
            marks.Clear();
            _selectedMark = null;
            int num = Gradients.Count;
            for (int i = 0; i < num; ++i) {
                var gi = Gradients[i];
                stops.Add(new GradientStop { Offset = gi.Offset, Color = gi.Color });
                GradientMark mark = new GradientMark() { Color = gi.Color, Tag = i };
                mark.MouseLeftButtonDown += new MouseButtonEventHandler(mark_MouseLeftButtonDown);
                mark.MouseLeftButtonUp += new MouseButtonEventHandler(mark_MouseLeftButtonUp);
                mark.MouseMove += new MouseEventHandler(mark_MouseMove);
                mark.DeleteCompleted += new EventHandler(mark_DeleteCompleted);
                // Left edge equals offset times the bar width, so an offset of 0.5 puts the mark
                // at x = 193.5.
                Canvas.SetLeft(mark, gi.Offset * TotalWidth);
                marks.Add(mark);
            }
            // Raised once, after the whole rebuild.
            if (ValueChanged != null) ValueChanged(this, Gradients);
        }

        /// <summary>
        /// Lifts the given mark to Z index 1 and drops any other raised mark to 0, so the dragged
        /// mark draws above overlapping ones.
        /// </summary>
        void MoveToTop(GradientMark mark)
        {
            foreach (var m in panelMarks.Children) {
                if (m != mark && Canvas.GetZIndex(m) > 0) Canvas.SetZIndex(m, 0);
            }
            Canvas.SetZIndex(mark, 1);
        }

        void mark_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The temporary mark is driven by the bar's handlers, not by these.
            if (sender == _tempMark) return;
            e.Handled = true;
            _isOnMark = true;
            _isMoving = false;
            GradientMark mark = (GradientMark)sender;
            MoveToTop(mark);
            // Capturing keeps move and release events coming to this mark even when the pointer
            // leaves it.
            mark.CaptureMouse();
            _posDown = e.GetPosition(rectGradient);
            // A mark at left 100 pressed at x 108 gives -8, which mark_MouseMove then walks back
            // to zero.
            _moveOffset = (int)(Canvas.GetLeft(mark) - _posDown.X);
            _timeDown = DateTime.Now;
        }

        public Color CurrentColor
        {
            get 
            {
                // With nothing selected the getter returns black and the setter does nothing.
                return _selectedMark == null ? Colors.Black : _selectedMark.Color; 
            }
            set
            {
                if (_selectedMark == null) return;
                // Tag is the index shared by the stop, the list entry and the mark, so all three
                // are updated together.
                int index = (int)_selectedMark.Tag;
                gradBrush.GradientStops[index].Color = value;
                Gradients[index].Color = value;
                _selectedMark.Color = value;
                if (ValueChanged != null) ValueChanged(this, Gradients);
            }
        }

        void mark_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender == _tempMark) return;
            GradientMark mark = (GradientMark)sender;
            int idx = (int)mark.Tag;
            if (idx < 0) return; // mark is being deleted
            Point p = e.GetPosition(rectGradient);
            int yOffset = (int)(p.Y - _posDown.Y);
            // A downward drag lengthens the mark's rope; an upward one resets it.
            if (yOffset > 0) {
                mark.SetRopeLengthExtension(yOffset);
                if (yOffset > DELETE_THRESHOLD) 
                {
                    // RemoveMark refuses to remove the last remaining stop, in which case the drag
                    // simply carries on as a move.
                    if (RemoveMark(idx)) {
                        if (mark == _selectedMark) _selectedMark = null;
                        mark.ReleaseMouseCapture();
                        _isOnMark = false;
                        if (ValueChanged != null) ValueChanged(this, Gradients);
                        return;
                    }
                }
            }
            else {
                mark.SetRopeLengthExtension(0);
            }

            // _isMoving only decides whether the release counts as a tap; the mark follows the
            // pointer on every move either way.
            if (!_isMoving) {
                if (Math.Abs(p.X - _posDown.X) > SLICE_THRESHOLD_PIXELS
                    || Math.Abs(p.Y - _posDown.Y) > SLICE_THRESHOLD_PIXELS
                    || DateTime.Now - _timeDown > _moveTimeThreshold)
                    _isMoving = true;
            }
            // With -8 from the press, eight move events bring the mark's left edge level with the
            // pointer.
            if (_moveOffset > 0) _moveOffset--;
            else if (_moveOffset < 0) _moveOffset++;

            float fx = (float)p.X + _moveOffset;
            if (fx < 0) fx = 0;
            else if (fx > TotalWidth) fx = TotalWidth;
            // Offset is the mark's left edge over the 387 pixel width, so x = 193.5 gives 0.5. The
            // drag is clamped to the bar, so the offset stays within 0 to 1.
            Gradients[idx].Offset = fx / TotalWidth;
            gradBrush.GradientStops[idx].Offset = Gradients[idx].Offset;
            Canvas.SetLeft(mark, fx);
            if (ValueChanged != null) ValueChanged(this, Gradients);
        }

        /// <summary>
        /// A release without a move selects this mark alone and asks for the color picker.
        /// </summary>
        void mark_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender == _tempMark) return;
            e.Handled = true;
            _isOnMark = false;
            GradientMark mark = (GradientMark)sender;
            mark.ResetRopeLengthExtension();
            mark.ReleaseMouseCapture();
            // A mark pulled off in one long move was deleted before the move counted as a move, so
            // its release selected the deleted mark (Tag -1) and the next CurrentColor failed.
            if (!_isMoving && (int)mark.Tag >= 0) {
                int num = Gradients.Count;
                var marks = panelMarks.Children;
                for (int i = 0; i < num; ++i) {
                    GradientMark m = (GradientMark)marks[i];
                    m.IsSelected = false;
                }
                mark.IsSelected = true;
                _selectedMark = mark;
                if (RequestColorPicker != null) RequestColorPicker(this, null);
            }
        }

        /// <summary>
        /// Clears only the marks' highlight; _selectedMark is left as it was, so CurrentColor still
        /// targets it.
        /// </summary>
        public void DeselectAllGradients()
        {
            int num = Gradients.Count;
            var marks = panelMarks.Children;
            for (int i = 0; i < num; ++i) {
                GradientMark m = (GradientMark)marks[i];
                m.IsSelected = false;
            }
        }





        public void ShakeRandomGradient()
        {
            int num = Gradients.Count;
            // With no marks there is nothing to shake; otherwise a random mark plays its shake.
            if (num == 0) return;
            var marks = panelMarks.Children;
            GradientMark m = (GradientMark)marks[_random.Next(num)];
            m.Shake();
        }








        /// <summary>
        /// Removed marks are parked in panelDeletions by RemoveMark while their delete animation
        /// plays, and are dropped from there when it ends.
        /// </summary>
        void mark_DeleteCompleted(object sender, EventArgs e)
        {
            panelDeletions.Children.Remove((UIElement)sender);
        }

        private void rectGradient_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_isOnMark || Gradients.Count >= MAX_GRADIENT_STOPS) return;
            gridGradientHit.CaptureMouse();
            _posDown = e.GetPosition(rectGradient);
            double offset = _posDown.X / TotalWidth;

            // The new mark takes the color the current gradient already shows at that offset, so
            // adding a stop does not change how the bar looks.
            _tempMark = new GradientMark() 
                { Color=GetColorAtHorizPoint(gradBrush, offset),
                Tag = Gradients.Count };
            _tempMark.MouseLeftButtonDown += new MouseButtonEventHandler(mark_MouseLeftButtonDown);
            _tempMark.MouseLeftButtonUp += new MouseButtonEventHandler(mark_MouseLeftButtonUp);
            _tempMark.MouseMove += new MouseEventHandler(mark_MouseMove);
            _tempMark.DeleteCompleted += new EventHandler(mark_DeleteCompleted);
            Canvas.SetLeft(_tempMark, offset * TotalWidth);
            panelTempAdd.Children.Add(_tempMark);
        }

        /// <summary>
        /// While placing, the temporary mark follows the pointer and recolors itself from the bar
        /// beneath it.
        /// </summary>
        private void rectGradient_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isOnMark || _tempMark == null) return;
            Point curp = e.GetPosition(rectGradient);
            double offset = curp.X / TotalWidth;
            _tempMark.Color = GetColorAtHorizPoint(gradBrush, offset);
            Canvas.SetLeft(_tempMark, offset * TotalWidth);
            _tempMark.PreviewAdd(true);
        }

        private void rectGradient_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isOnMark || _tempMark == null) return;
            gridGradientHit.ReleaseMouseCapture();
            Point curp = e.GetPosition(rectGradient);
            double offset = curp.X / TotalWidth;
            // Count before the Add below is exactly the index the new entry will get.
            _tempMark.Tag = Gradients.Count;
            _tempMark.PreviewAdd(false);
            panelTempAdd.Children.Clear();
            panelMarks.Children.Add(_tempMark);
            // apply for real
            var info = new Fantasia.Imaging.GradientInfo((float)offset, GetColorAtHorizPoint(gradBrush, offset));
            gradBrush.GradientStops.Add(new GradientStop { Offset = info.Offset, Color = info.Color });
            Gradients.Add(info);
            if (AutoSelectOnAdd) {
                DeselectAllGradients();
                _tempMark.IsSelected = true;
                _selectedMark = _tempMark;
                if (RequestColorPicker != null) RequestColorPicker(this, null);
            }
            _tempMark = null;
            if (ValueChanged != null) ValueChanged(this, Gradients);
        }


        /// <summary>
        /// Removes the stop at index from all three parallel collections and returns false without
        /// change when only one stop is left, so at least one stop remains. The removed mark gets
        /// Tag -1 so its handlers ignore it, and the rest are renumbered. If it was selected, the
        /// mark now at the same index, or the last one, is selected: with three stops, removing
        /// index 2 leaves two and selects index 1. Callers raise ValueChanged.
        /// </summary>
        bool RemoveMark(int index)
        {
            if (Gradients.Count <= 1) return false;
            int num = Gradients.Count;
            var stops = gradBrush.GradientStops;
            var marks = panelMarks.Children;
            Gradients.RemoveAt(index);
            stops.RemoveAt(index);
            GradientMark mark = (GradientMark)marks[index];
            marks.RemoveAt(index);
            panelDeletions.Children.Add(mark);
            mark.Delete();
            mark.Tag = -1;
            num = Gradients.Count;
            for (int i = 0; i < num; ++i) {
                ((GradientMark)marks[i]).Tag = i;
            }
            if (mark.IsSelected) {
                int newIndex = index;
                if (newIndex >= num) newIndex = num - 1;
                GradientMark newMark = (GradientMark)marks[newIndex];
                newMark.IsSelected = true;
                _selectedMark = newMark;
                if (RequestColorPicker != null) RequestColorPicker(this, null);
            }
            return true;
        }

        /// <summary>
        /// Clamps x to the range of stop offsets, takes the nearest stops at or below and at or
        /// above it, and blends each channel linearly. Stops at 0.2 red and 0.6 blue with x = 0.3
        /// give ratio 0.25, R = (0 - 255) * 0.25 + 255 = 191 and B = 63 after the byte cast
        /// truncates. With no stops it returns black; when both nearest stops share an offset the
        /// ratio stays 0 and the lower stop's color is used.
        /// </summary>
        private Color GetColorAtHorizPoint(LinearGradientBrush brush, double x)
        {
            if (brush.GradientStops.Count == 0) return Colors.Black;
            var max = brush.GradientStops.Max(n => n.Offset);
            if (x > max) x = max;
            var min = brush.GradientStops.Min(n => n.Offset);
            if (x < min) x = min;
            var top = brush.GradientStops.Where(n => n.Offset <= x).OrderBy(n => n.Offset).Last();
            var bot = brush.GradientStops.Where(n => n.Offset >= x).OrderBy(n => n.Offset).First();
            float ratio = 0.0f;

            if(top.Offset!=bot.Offset)
                ratio = (float)((x - top.Offset) / (bot.Offset - top.Offset));
            Color c = Color.FromArgb(
                (byte)(((float)bot.Color.A - (float)top.Color.A) * ratio + (float)top.Color.A),
                (byte)(((float)bot.Color.R - (float)top.Color.R) * ratio + (float)top.Color.R),
                (byte)(((float)bot.Color.G - (float)top.Color.G) * ratio + (float)top.Color.G),
                (byte)(((float)bot.Color.B - (float)top.Color.B) * ratio + (float)top.Color.B)
                );
            return c;
        }

        /// <summary>
        /// Scales the brush's start and end points to the rectangle's actual size, projects the
        /// point onto the line between them, and uses the signed distance from the start over the
        /// full length as the gradient fraction, then blends as GetColorAtHorizPoint does. For a
        /// horizontal brush across a 200 px wide rectangle, a point at x 50 gives 50 / 200 = 0.25.
        /// The Fill must be a LinearGradientBrush with at least one stop, or the cast or Max
        /// throws.
        /// </summary>
        private Color GetColorAtPoint(Rectangle theRec, Point thePoint)//gets the color of a linear gradient brush diagonally
        {
            LinearGradientBrush myBrush = (LinearGradientBrush)theRec.Fill;
            double pointy = thePoint.Y;
            double pointx = thePoint.X;
            double brushstartx = myBrush.StartPoint.X * theRec.ActualWidth;
            double brushstarty = myBrush.StartPoint.Y * theRec.ActualHeight;
            Point brushstart = new Point(brushstartx, brushstarty);
            double brushendx = myBrush.EndPoint.X * theRec.ActualWidth;
            double brushendy = myBrush.EndPoint.Y * theRec.ActualHeight;
            Point brushend = new Point(brushendx, brushendy);

            //Calulcates the perpendicular line that goes through that point//
            Point intersectingpoint = new Point();
            if (brushstarty == brushendy)
            {
                intersectingpoint = new Point(pointx, brushstarty);  //if the line is horizontal  ------
            }
            else if (brushstartx == brushendx)
            {
                intersectingpoint = new Point(brushstartx, pointy);  //if the line is vertical   ||
            }
            else
            {
                double brushslope = (brushendy - brushstarty) / (brushendx - brushstartx);//diagonal line y=mx+b
                // The diagonal case is only reached when both slopes are finite and nonzero, so
                // this division is defined.
                double perpendicularslope = -1 / brushslope; //slope of perpendicular line
                double brushyintercept = brushstarty - brushslope * brushstartx;//b=y-mx
                double pyintercept = pointy - perpendicularslope * pointx;//finds yintercept of perp line
                double intersectx = (pyintercept - brushyintercept) / (brushslope - perpendicularslope);//solves for 2 lines equal 
                double intersecty = brushslope * intersectx + brushyintercept;
                intersectingpoint = new Point(intersectx, intersecty);
            }
            double firstdist = dist(intersectingpoint, brushstart, brushend); //distance brushstart and the intersecting point
            double fulldist = dist(brushend, brushstart, brushend); //distance between brushstart and end
            // Comes out negative when the projection lies behind the start point; the clamp below
            // then moves it up to the lowest stop offset.
            double percent = firstdist / fulldist; //ratio

            //Calulcates the color at that point//
            double maxOffset = myBrush.GradientStops.Max(n => n.Offset);
            if (percent > maxOffset) percent = maxOffset;
            double minOffset = myBrush.GradientStops.Min(n => n.Offset);
            if (percent < minOffset) percent = minOffset;
            var top = myBrush.GradientStops.Where(n => n.Offset <= percent).OrderBy(n => n.Offset).Last();
            var bot = myBrush.GradientStops.Where(n => n.Offset >= percent).OrderBy(n => n.Offset).First();
            float ratio = 0.0f;

            if (top.Offset != bot.Offset)
                ratio = (float)((percent - top.Offset) / (bot.Offset - top.Offset));
            Color c = new Color();
            byte a = (byte)(((float)bot.Color.A - (float)top.Color.A) * ratio + (float)top.Color.A);
            byte r = (byte)(((float)bot.Color.R - (float)top.Color.R) * ratio + (float)top.Color.R);
            byte g = (byte)(((float)bot.Color.G - (float)top.Color.G) * ratio + (float)top.Color.G);
            byte b = (byte)(((float)bot.Color.B - (float)top.Color.B) * ratio + (float)top.Color.B);
            c = Color.FromArgb(a, r, g, b);
            return c;
        }

        /// <summary>
        /// Returns the straight-line distance from px to po, negated when px lies on the opposite
        /// side of po from pf, judged by Y, or by X when px and po share a Y. With po (0,0), pf
        /// (10,0) and px (-5,0), the third case applies and the result is -5.
        /// </summary>
        private double dist(Point px, Point po, Point pf)//the distance between a point px and the line po->pf
        {
            double d = Math.Sqrt((px.Y - po.Y) * (px.Y - po.Y) + (px.X - po.X) * (px.X - po.X));
            if ((px.Y < po.Y && pf.Y > po.Y) ||
                (px.Y > po.Y && pf.Y < po.Y) ||
                (px.Y == po.Y && px.X < po.X && pf.X > po.X) ||
                (px.Y == po.Y && px.X > po.X && pf.X < po.X)) d *= -1;

            return d;

        }


    }
}
