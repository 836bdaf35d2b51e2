/*
 * Phone crop frame that fades its guides in or out and records the size, zoom and text it is
 * given. Only ShowGuides changes what is on screen.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Adorners.Frames
{
    public partial class CropFramePhone : Grid, IAdornerFrame
    {
        public double OriginalRatio = 1;

        private double _width;
        private double _height;
        private double _zoom = 1;

        private bool _areGuidesShown = false;
        private string _text;

        public CropFramePhone()
        {
            InitializeComponent();
        }

        public void ShowGuides(bool doShow)
        {
            // A call with the state already in effect returns early, so a running fade is not
            // restarted.
            if (_areGuidesShown == doShow)
                return;

            _areGuidesShown = doShow;

            if (_areGuidesShown)
            {
                animFadeIn.Begin();
            }
            else
            {
                animFadeOut.Begin();
            }
        }

        #region IAdornerFrame
        public void Attached()
        {
        }

        public void Detached()
        {
        }

        public void SetText(string text)
        {
            _text = text;
        }

        public void SizeChanged(double newWidth, double newHeight)
        {
            _width = newWidth;
            _height = newHeight;
        }

        public void SetZoom(double newZoomLevel)
        {
            _zoom = newZoomLevel;
        }
        #endregion

        /// <summary>
        /// Truncates toward zero, then adds one when the dropped fraction is at least 0.5. So 2.5
        /// gives 3 where Math.Round gives 2. For negatives the fraction is negative, so -2.7 gives
        /// -2.
        /// </summary>
        private static int RobustRound(double value)
        {
            int truncatedValue = (int)value;
            double fraction = value - truncatedValue;

            return (fraction >= 0.5) ? truncatedValue + 1 : truncatedValue;
        }
    }
}
