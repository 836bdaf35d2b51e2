/*
 * Glass frame that clips its border to a rectangle fixed at offset (6, 6) whose size follows the
 * frame. Zoom changes are ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace Adorners.Frames
{
    public partial class GlassFrame : UserControl, IAdornerFrame
    {
        private Rect _borderClipRect = new Rect(6, 6, 0, 0);

        public GlassFrame()
        {
            InitializeComponent();
        }

        #region IAdornerFrame
        public void SizeChanged(double newWidth, double newHeight)
        {
            _borderClipRect.Width = newWidth;
            _borderClipRect.Height = newHeight;
            // Rect is a struct, so the edited field copy only takes effect once it is assigned
            // back to the clip. A negative width or height makes Rect's setter throw.
            borderClip.Rect = _borderClipRect;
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
        #endregion
    }
}
