/*
 * Draws a mark as an ellipse at the end of a line whose length is a 64-unit base plus an
 * extension. Selection enlarges the ellipse and shifts it left to keep it centered. Add-preview
 * moves the line's top to 0 and dims it. Shake applies a 10-unit extension and then starts the
 * reset animation. Delete plays an animation whose completion raises DeleteCompleted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FantasiaPhone
{
    public partial class GradientMark : UserControl
    {
        private const int DEFAULT_ROPE_LENGTH = 64;

        public event EventHandler DeleteCompleted;

        private bool _isSelected;
        private bool _isPreviewingAdd;
        /// <summary>
        /// The last extension applied; the reset sets it to 0 right away, so the next nonzero
        /// SetRopeLengthExtension call is never skipped.
        /// </summary>
        private int _extension;

        public GradientMark()
        {
            InitializeComponent();

            // The ellipse shares the _color brush, so later Color sets repaint it without
            // reassigning Fill.
            ellipse.Fill = _color;
        }

        public void Shake()
        {
            // Because the reset sets _extension to 0 at once, repeated Shake calls each apply the
            // 10-unit jump again.
            SetRopeLengthExtension(10);
            ResetRopeLengthExtension();
        }

        public void Delete()
        {
            animDelete.Begin();
        }

        public Boolean IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                if (_isSelected)
                {
                    ellipse.Height = 46;
                    ellipse.Width = 46;
                    // The left offset is minus half the width (46 / 2 = 23), keeping the ellipse
                    // centered on x = 0.
                    Canvas.SetLeft(ellipse, -23);
                }
                else
                {
                    ellipse.Height = 36;
                    ellipse.Width = 36;
                    Canvas.SetLeft(ellipse, -18);
                }
            }
        }

        public void PreviewAdd(Boolean doPreview)
        {
            if (_isPreviewingAdd == doPreview)
                return;
            _isPreviewingAdd = doPreview;
            if (doPreview)
            {
                line.Y1 = 0;
                line.Opacity = 0.7;
            }
            else
            {
                line.Y1 = 40;
                line.Opacity = 1;
            }
        }

        private System.Windows.Media.SolidColorBrush _color = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
        public System.Windows.Media.Color Color
        {
            get
            {
                return _color.Color;
            }
            set
            {
                _color.Color = value;
            }
        }

        public void ResetRopeLengthExtension()
        {
            animResetLength.Begin();
            _extension = 0;
        }
        public void SetRopeLengthExtension(int extension)
        {
            if (_extension == extension)
                return;
            _extension = extension;
            // With an extension of 10, the ellipse top, the line end and the line height all
            // become 64 + 10 = 74.
            Canvas.SetTop(ellipse, DEFAULT_ROPE_LENGTH + extension);
            line.Y2 = DEFAULT_ROPE_LENGTH + extension;
            line.Height = DEFAULT_ROPE_LENGTH + extension;
        }

        private void animDelete_Completed(object sender, EventArgs e)
        {
            // This is raised only when animDelete finishes, and only if a handler is attached.
            if (DeleteCompleted != null)
                DeleteCompleted(this, null);
        }
    }
}
