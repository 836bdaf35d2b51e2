/*
 * Grid-based adorner frame whose content comes from its XAML markup; its IAdornerFrame callbacks
 * have empty bodies, so attaching, zooming and resizing leave it unchanged.
 */
using System.Windows.Controls;
using System.Windows;

namespace Adorners.Frames
{
		public partial class PointFrame : Grid, IAdornerFrame
    {
        public PointFrame()
        {
            // Loads the children declared in this partial class's markup.
            InitializeComponent();
        }

			
				public void Attached()
				{
				}

				public void Detached()
				{
				}

				public void SetZoom(double newZoomLevel)
				{
				}

				public void SizeChanged(double newWidth, double newHeight)
				{
				}
    }
}
