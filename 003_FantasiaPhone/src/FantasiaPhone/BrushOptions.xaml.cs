/*
 * Hosts three SliderPhone sliders for brush size, opacity and hardness, copies each change onto a
 * brush preview shape and re-raises it through its own event. The preview panel is visible only
 * while a slider reports an active preview, and its vertical position stays at PreviewTop wherever
 * the grid itself is placed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FantasiaPhone
{
    public partial class BrushOptions : Grid
    {
        /// <summary>
        /// Color of the preview gradient stop; only its alpha changes, set from the hardness value.
        /// </summary>
        Color hardnessColor = Colors.White;
        public BrushOptions()
        {
            this.InitializeComponent();

            sliderSize.ValueChanged += new SliderPhone.ValueChangedHandler(sliderSize_ValueChanged);
            sliderSize.Preview += new PreviewEventHandler(slider_Preview);
            sliderOpacity.ValueChanged += new SliderPhone.ValueChangedHandler(sliderOpacity_ValueChanged);
            sliderOpacity.Preview += slider_Preview;
            sliderHardness.ValueChanged += new SliderPhone.ValueChangedHandler(sliderHardness_ValueChanged);
            sliderHardness.Preview += slider_Preview;
        }
        /// <summary>
        /// Vertical position for the preview panel, measured from the same origin as this grid's
        /// top margin.
        /// </summary>
        double _previewTop = 420;
        public double Top
        {
            get { return Margin.Top; }
            // Moving the grid shifts the preview's margin the opposite way so the preview stays in
            // place: Top 100 with PreviewTop 420 gives the preview a top margin of 320.
            set 
            {
                Thickness t = Margin;
                t.Top = value;
                Margin = t;

                t = panelBrushPreview.Margin;
                t.Top = _previewTop - value;
                panelBrushPreview.Margin = t;
            }
        }
        public double PreviewTop
        {
            get { return _previewTop; }
            set 
            {
                _previewTop = value;
                Thickness t;
                t = panelBrushPreview.Margin;
                t.Top = _previewTop - Margin.Top;
                panelBrushPreview.Margin = t;
            }
        }

        public double Size
        {
            get { return sliderSize.Value; }
            set { sliderSize.Value = value; }
        }
        /// <summary>
        /// Through a BrushOptions reference, this returns the slider value and hides the inherited
        /// element Opacity.
        /// </summary>
        public double Opacity
        {
            get { return sliderOpacity.Value; }
            set { sliderOpacity.Value = value; }
        }
        public double Hardness
        {
            get { return sliderHardness.Value; }
            set { sliderHardness.Value = value; }
        }

        public event SliderPhone.ValueChangedHandler SizeValueChanged;
        public event SliderPhone.ValueChangedHandler OpacityChanged;
        public event SliderPhone.ValueChangedHandler HardnessChanged;

        private void sliderSize_ValueChanged(SliderPhone sender, double newValue)
        {
            brushPreview.Width = newValue;
            brushPreview.Height = newValue;
            if (SizeValueChanged != null) SizeValueChanged(sender, newValue);
        }
        private void sliderOpacity_ValueChanged(SliderPhone sender, double newValue)
        {
            // The slider value is on a 0 to 255 scale, so 255 maps to full opacity 1.0 and 128 to
            // about 0.5.
            brushPreview.Opacity = newValue / 255;
            if (OpacityChanged != null) OpacityChanged(sender, newValue);
        }
        private void sliderHardness_ValueChanged(SliderPhone sender, double newValue)
        {
            // Hardness is expected in the range 0 to 1; 0.5 gives alpha 127 after truncation.
            hardnessColor.A = (byte)(newValue * 255);
            stopPreviewHardness.Color = hardnessColor;

            if (HardnessChanged != null) HardnessChanged(sender, newValue);
        }
        void slider_Preview(bool previewStarted)
        {
            if(previewStarted) panelBrushPreview.Visibility = System.Windows.Visibility.Visible;
            else panelBrushPreview.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
