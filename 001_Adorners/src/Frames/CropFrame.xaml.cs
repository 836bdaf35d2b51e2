/*
 * Shows the crop frame's size as a "W x H" label, given in unzoomed units. SizeChanged and SetZoom
 * each store their input and then rebuild the label, so whichever is called last, the text matches
 * both values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Adorners.Frames
{
    public partial class CropFrame : Grid, IAdornerFrame
    {
        private double _width;
        private double _height;
        private double _zoom = 1;

        public CropFrame()
        {
            InitializeComponent();
        }

        #region IAdornerFrame
        public void Attached()
        {
        }

        public void Detached()
        {
        }

        public void SizeChanged(double newWidth, double newHeight)
        {
            _width = newWidth;
            _height = newHeight;

            UpdateText();
        }

        private void UpdateText()
        {
            // Both sides are divided by the zoom before rounding, so a 400 x 300 frame at zoom 2
            // reads "200 x 150". Math.Round rounds halves to even, so 250.5 shows as 250.
            string sizeText = string.Format("{0} x {1}", (int)Math.Round(_width / _zoom), (int)Math.Round(_height / _zoom));
            textSize1.Text = sizeText;
            textSize2.Text = sizeText;
        }

        public void SetZoom(double newZoomLevel)
        {
            _zoom = newZoomLevel;
            UpdateText();
        }
        #endregion
    }
}
