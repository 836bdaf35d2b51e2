/*
 * Lays out a two-photo frame split by one slanted dividing line inside a border.
 * CreatePlaceholders returns the two quadrilaterals on either side of the diagonal, and
 * CreateSelectionClips returns pulled-in versions of them. SetDisplayTransform draws the border
 * and the diagonal at the same coordinates, then scales and shifts transRoot. All three derive the
 * diagonal from BORDER_SIZE and PERCENT_OFFSET times the width, so they must change together.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FantasiaPhone
{
    public partial class FrameVersus : UserControl, IFrameOrCollage
    {        
		private const int BORDER_SIZE = 20;
		private const double LINE_THICKNESS = 8;
		private const double HALF_LINE_THICKNESS = 4;
		
		/// <summary>
		/// Fraction of the width that places the diagonal's ends: its top end sits this far from
		/// the left border, and its bottom end this far from the right border.
		/// </summary>
		private double PERCENT_OFFSET = 0.7;
		
        public FrameVersus()
        {
            InitializeComponent();
        }
        

		///////////////////////////////////////////////////////////////////////////////
		public Geometry[] CreatePlaceholders(double width, double height)
		{
			// For width 400 and height 300, the first shape is (20,20), (300,20), (100,280),
			// (20,280) and the second is (300,20), (380,20), (380,280), (100,280). They share the
			// edge from (300,20) to (100,280), which is where SetDisplayTransform draws the line.
			var geoms = new Geometry[2];
			double top = BORDER_SIZE;
			double bottom = height - BORDER_SIZE;
			double left1 = BORDER_SIZE;
			double right1 = BORDER_SIZE + PERCENT_OFFSET * width;
			double left2 = width - BORDER_SIZE - PERCENT_OFFSET * width;
			double right2 = left1;

			PathGeometry pg = new PathGeometry();
			PathFigure pf = new PathFigure {StartPoint = new Point(left1, top)};
			PolyLineSegment pls = new PolyLineSegment();
			pls.Points.Add(new Point(right1, top));
			pls.Points.Add(new Point(left2, bottom));
			pls.Points.Add(new Point(right2, bottom));
			pls.Points.Add(new Point(left1, top));
			pf.Segments.Add(pls);
			pg.Figures.Add(pf);
			geoms[0] = pg;
			
			left1 = BORDER_SIZE + PERCENT_OFFSET * width;
			right1 = width - BORDER_SIZE;
			left2 = right1;
			right2 = width - BORDER_SIZE - PERCENT_OFFSET * width;
			pg = new PathGeometry();
			pf = new PathFigure {StartPoint = new Point(left1, top)};
			pls = new PolyLineSegment();
			pls.Points.Add(new Point(right1, top));
			pls.Points.Add(new Point(left2, bottom));
			pls.Points.Add(new Point(right2, bottom));
			pls.Points.Add(new Point(left1, top));
			pf.Segments.Add(pls);
			pg.Figures.Add(pf);
			geoms[1] = pg;
			return geoms;
		}	
		
		///////////////////////////////////////////////////////////////////////////////
		public Geometry[] CreateSelectionClips(double width, double height)
		{
			var geoms = new Geometry[2];
			// The inset is a quarter of LINE_THICKNESS, 2, keeping each clip off the border's
			// inner edge; next to the diagonal the first clip also gives up HALF_LINE_THICKNESS.
			double inset = LINE_THICKNESS / 4;
			double top = BORDER_SIZE + inset;
			double bottom = height - BORDER_SIZE - inset;
			double left1 = BORDER_SIZE + inset;
			// For width 400 and height 300, the first clip is (22,22), (294,22), (94,278),
			// (22,278). The second clip is (302,22), (378,22), (378,278), (106,278).
			double right1 = BORDER_SIZE + PERCENT_OFFSET * width - inset - HALF_LINE_THICKNESS;
			double left2 = width - BORDER_SIZE - PERCENT_OFFSET * width - inset - HALF_LINE_THICKNESS;
			double right2 = left1;

			PathGeometry pg = new PathGeometry();
			PathFigure pf = new PathFigure {StartPoint = new Point(left1, top)};
			PolyLineSegment pls = new PolyLineSegment();
			pls.Points.Add(new Point(right1, top));
			pls.Points.Add(new Point(left2, bottom));
			pls.Points.Add(new Point(right2, bottom));
			pls.Points.Add(new Point(left1, top));
			pf.Segments.Add(pls);
			pg.Figures.Add(pf);
			geoms[0] = pg;
			
			// The second clip's top-left starts twice HALF_LINE_THICKNESS right of the first clip's
			// top-right, leaving the gap for the dividing line.
			left1 = right1 +2* HALF_LINE_THICKNESS;
			right1 = width - BORDER_SIZE- inset;
			left2 = right1;
			right2 = width - BORDER_SIZE - PERCENT_OFFSET * width + inset + HALF_LINE_THICKNESS;
			pg = new PathGeometry();
			pf = new PathFigure {StartPoint = new Point(left1, top)};
			pls = new PolyLineSegment();
			pls.Points.Add(new Point(right1, top));
			pls.Points.Add(new Point(left2, bottom));
			pls.Points.Add(new Point(right2, bottom));
			pls.Points.Add(new Point(left1, top));
			pf.Segments.Add(pls);
			pg.Figures.Add(pf);
			geoms[1] = pg;
			return geoms;
		}

		public UserControl GetControl()
		{
			return this;
		}
		
		public void SetDisplayTransform(double scale, double tx, double ty)
		{
			// The line's endpoints use the control's own Width and Height and match the shared
			// edge of CreatePlaceholders for those sizes. The scale and offsets then apply to the
			// whole frame through transRoot.
			rect.StrokeThickness = BORDER_SIZE;
			double width = Width;
			double height = Height;
			line.Y1 = BORDER_SIZE;
			line.Y2 = height - BORDER_SIZE;
			line.X1 = BORDER_SIZE + PERCENT_OFFSET * width;
			line.X2 = width - BORDER_SIZE - PERCENT_OFFSET * width;
			line.StrokeThickness = LINE_THICKNESS;
			transRoot.ScaleX = scale;
			transRoot.ScaleY = scale;
			transRoot.TranslateX = tx;
			transRoot.TranslateY = ty;
		}

    }
}
