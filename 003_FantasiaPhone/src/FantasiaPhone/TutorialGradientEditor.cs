using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FantasiaPhone
{
    /// <summary>
    /// The first-run hint laid over the gradient editor: it tells how the bar is used and pulses
    /// until the editor removes it on a tap.
    /// </summary>
    public class TutorialGradientEditor : Grid
    {
        private Storyboard _animPulse;

        public TutorialGradientEditor()
        {
            Background = new SolidColorBrush(Color.FromArgb(192, 0, 0, 0));
            TextBlock text = new TextBlock()
            {
                Text = "Tap the bar to add a color. Drag a mark to move it, tap it to change its color, pull it down to delete it.",
                TextWrapping = TextWrapping.Wrap,
                Foreground = new SolidColorBrush(Colors.White),
                Margin = new Thickness(12),
            };
            Children.Add(text);

            DoubleAnimation pulse = new DoubleAnimation()
            {
                From = 1,
                To = 0.6,
                Duration = TimeSpan.FromSeconds(0.8),
                RepeatBehavior = RepeatBehavior.Forever,
            };
            Storyboard.SetTarget(pulse, text);
            Storyboard.SetTargetProperty(pulse, new PropertyPath(UIElement.OpacityProperty));
            _animPulse = new Storyboard();
            _animPulse.Children.Add(pulse);
            _animPulse.Begin();
        }

        /// <summary>
        /// Stops the hint's animation before the hint is taken away.
        /// </summary>
        public void EndAnims()
        {
            _animPulse.Stop();
        }
    }
}
