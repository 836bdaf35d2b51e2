/*
 * A templated bar whose foreground rectangle's width tracks Percent on a 0–100 scale, shaped by a
 * cubic ease-out so low values fill more than their share. OnApplyTemplate finds the rectangle and
 * hooks resizing. UpdatePercent recomputes the width on every percent change or size change, using
 * the field mirrored from the dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace FantasiaPhone
{
    [TemplatePart(Name = "rectFore", Type = typeof(Rectangle))]
	public class EasingProgressBar : Control
	{
        public static readonly DependencyProperty PercentProperty = DependencyProperty.Register("Percent", typeof(double), typeof(EasingProgressBar), new PropertyMetadata(OnPercentChanged));
        /// <summary>
        /// The setter mirrors the value into _percent for UpdatePercent; a value set through
        /// binding, a style or an animation skips this setter and is mirrored by OnPercentChanged.
        /// </summary>
        public double Percent 
        {
            get
            {
                return (double)GetValue(PercentProperty);
            }
            set
            {
                _percent = value;
                SetValue(PercentProperty, value);
            }
        }

        private double _percent = 0d;
        CubicEase _easeOut = new CubicEase() { EasingMode = EasingMode.EaseOut };

        private Rectangle rectFore;

		public EasingProgressBar()
		{
			// Makes the theme style for this type supply the template holding rectFore.
			DefaultStyleKey = typeof(EasingProgressBar);
		}

		public override void OnApplyTemplate()
		{
            rectFore = GetTemplateChild("rectFore") as Rectangle;
            // Resizes re-run UpdatePercent, because the bar width depends on ActualWidth.
            this.SizeChanged += new SizeChangedEventHandler(EasingProgressBar_SizeChanged);

			base.OnApplyTemplate();
		}

        void EasingProgressBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePercent();
        }

        private static void OnPercentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ep = d as EasingProgressBar;
            if (ep == null) return;

            ep._percent = (double)e.NewValue;
            ep.UpdatePercent();
        }

        private void UpdatePercent()
        {
            // Before the template is applied there is nothing to size. A later resize or percent
            // change catches up.
            if (rectFore == null) return;

            double width = this.ActualWidth;
            // Ease-out cubic is 1 - (1 - t)³. Example: Percent 50 gives 0.875, so on a 200-wide
            // bar rectFore is 175 wide.
            double percent = _easeOut.Ease(_percent / 100d);
            // This test also catches NaN, zero and negative widths, which all draw an empty bar.
            if (!(width > 0) || double.IsInfinity(width))
                rectFore.Width = 0d;
            else
                rectFore.Width = percent * width;
        }
	}
}
