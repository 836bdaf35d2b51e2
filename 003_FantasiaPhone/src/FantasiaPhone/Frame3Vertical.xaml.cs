/*
 * Stacks three equal full-width bands from top to bottom. CreatePlaceholders returns the band
 * outlines, and CreateSelectionClips returns the same bands shrunk by two units on every side, in
 * the same order. SetDisplayTransform scales and moves the root transform declared in the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FantasiaPhone
{
    public partial class Frame3Vertical : UserControl, IFrameOrCollage
	{
		public Frame3Vertical()
		{
			// Required to initialize variables
			InitializeComponent();
		}

        public Geometry[] CreatePlaceholders(double width, double height)
        {
            // Each band is a third of the height; for height 600 the bands start at 0, 200 and
            // 400.
            double phHeight = height / 3;

            return new Geometry[]
            {
                new RectangleGeometry() { Rect = new Rect(0, 0, width, phHeight) },
                new RectangleGeometry() { Rect = new Rect(0, phHeight, width, phHeight) },
                new RectangleGeometry() { Rect = new Rect(0, phHeight+phHeight, width, phHeight) }
            };
        }


        /// <summary>
        /// Returns the instance itself, so a caller holding only the interface can place it as a
        /// control.
        /// </summary>
        public UserControl GetControl()
        {
            return this;
        }

        /// <summary>
        /// Every edge moves in by inset: size drops by twice the inset as the origin moves by it, so
        /// width 480, height 600 gives a first clip from 2,2 to 478,198.
        /// </summary>
        public Geometry[] CreateSelectionClips(double width, double height)
        {
            double inset = 2;
            double subHeight = height / 3;

            return new Geometry[]
            {
                new RectangleGeometry() { Rect = new Rect(0+inset, 0+inset, width-2*inset, subHeight-2*inset) },
                new RectangleGeometry() { Rect = new Rect(0+inset, subHeight+inset, width-2*inset, subHeight-2*inset) },
                new RectangleGeometry() { Rect = new Rect(0+inset, subHeight+subHeight+inset, width-2*inset, subHeight-2*inset) }
            };
        }

        /// <summary>
        /// The same scale is written to both axes, so the content keeps its aspect ratio while it
        /// is moved by tx and ty.
        /// </summary>
        public void SetDisplayTransform(double scale, double tx, double ty)
        {
            transRoot.ScaleX = scale;
            transRoot.ScaleY = scale;
            transRoot.TranslateX = tx;
            transRoot.TranslateY = ty;
        }
    }
}
