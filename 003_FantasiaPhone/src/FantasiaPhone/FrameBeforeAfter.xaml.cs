/*
 * Splits the area into two side-by-side halves, and lets the root transform declared in the XAML
 * be scaled and moved uniformly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace FantasiaPhone
{
    public partial class FrameBeforeAfter : UserControl, IFrameOrCollage
	{
		public FrameBeforeAfter()
		{
			// Required to initialize variables
			InitializeComponent();
		}

        public Geometry[] CreatePlaceholders(double width, double height)
        {
            // The right half comes first and the left half second, so index 0 is the right side;
            // for width 480 the rects are 240,0,240,h and 0,0,240,h.
            return new Geometry[]
            {
                new RectangleGeometry() { Rect = new Rect(width/2, 0, width/2, height) },
                new RectangleGeometry() { Rect = new Rect(0, 0, width/2, height) },
            };
        }

        public Geometry[] CreateSelectionClips(double width, double height)
        {
            // Clips match the placeholders exactly, with no inset, in the same right-then-left
            // order.
            return new Geometry[]
            {
                 new RectangleGeometry() { Rect = new Rect(width/2, 0, width/2, height) },
                new RectangleGeometry() { Rect = new Rect(0, 0, width/2, height) },
            };
        }

        public UserControl GetControl()
        {
            return this;
        }


        public void SetDisplayTransform(double scale, double tx, double ty)
        {
            transRoot.ScaleX = scale;
            transRoot.ScaleY = scale;
            transRoot.TranslateX = tx;
            transRoot.TranslateY = ty;
        }
    }
}
