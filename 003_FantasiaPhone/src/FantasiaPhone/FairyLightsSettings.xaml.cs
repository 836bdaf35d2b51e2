/*
 * Edits a FairyLightsBrush in place: the constructor seeds three sliders from the brush, then
 * hooks slider and color-picker events so user changes write straight back to it. The speed
 * sliders are inverted, and the color setters mute the picker handlers while they update the
 * pickers from code.
 */
using System.Windows;
using System.Windows.Controls;
using Fantasia.Brushes;
using System.Windows.Media;

namespace FantasiaPhone {
	/// <summary>
	/// Interaction logic for FairyLightsSettings.xaml
	/// </summary>
	public partial class FairyLightsSettings : UserControl {
		/// <summary>
		/// Speed sliders run inverted against this value: a speed ratio of 1 shows as slider value
		/// 10000, and slider value 10000 writes back 10001 - 10000 = 1.
		/// </summary>
		const int MAX_SLIDER_VALUE = 10001;

		FairyLightsBrush _brush;

		bool _suppressColorUpdates;

		public FairyLightsSettings(FairyLightsBrush brush) {
			_brush = brush;
			this.InitializeComponent();

			sliderPrimary.Value = MAX_SLIDER_VALUE - _brush.PrimarySpeedRatio;
			sliderSecondary.Value = MAX_SLIDER_VALUE - _brush.SecondarySpeedRatio;
			sliderPattern.Value = _brush.ZStart;

			// Handlers are attached only after the sliders are seeded, so loading the initial
			// values does not write back to the brush.
			sliderPrimary.ValueChanged += new SliderPhone.ValueChangedHandler(sliderPrimary_ValueChanged);
			sliderSecondary.ValueChanged += new SliderPhone.ValueChangedHandler(sliderSecondary_ValueChanged);
			sliderPattern.ValueChanged += new SliderPhone.ValueChangedHandler(sliderPattern_ValueChanged);

			colorPrimary.ColorSelected += new ColorSelectedHandler(colorPrimary_ColorSelected);
			colorSecondary.ColorSelected += new ColorSelectedHandler(colorSecondary_ColorSelected);
		}

		private void sliderPattern_ValueChanged(SliderPhone sender, double newValue) {
			_brush.ZStart = (float)newValue;
		}

		public Color PrimaryColor {
			set {
				// If setting Color raises ColorSelected, the flag makes the handler ignore it, so
				// a color set from code is not written back to the brush.
				_suppressColorUpdates = true;
				colorPrimary.Color = value;
				_suppressColorUpdates = false;
			}
		}

		public Color SecondaryColor {
			set {
				_suppressColorUpdates = true;
				colorSecondary.Color = value;
				_suppressColorUpdates = false;
			}
		}


		private void colorSecondary_ColorSelected(UIElement sender, Color c) {
			if (_suppressColorUpdates) {
				return;
			}

			_brush.SecondaryColor = c;
		}

		private void colorPrimary_ColorSelected(UIElement sender, Color c) {
			if (_suppressColorUpdates) {
				return;
			}

			_brush.Color = c;
			// Only the primary color calls the brush's color-changed callback; the secondary
			// handler does not.
			_brush.InvokeColorChangedCallback();
		}

		private void sliderSecondary_ValueChanged(SliderPhone sender, double newValue) {
			_brush.SecondarySpeedRatio = MAX_SLIDER_VALUE - (float)newValue;
		}

		private void sliderPrimary_ValueChanged(SliderPhone sender, double newValue) {
			_brush.PrimarySpeedRatio = MAX_SLIDER_VALUE - (float)newValue;
		}
	}
}
