using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FantasiaPhone
{
    /// <summary>
    /// The first-run guide of the clone page: one tip after the other over the page, "next" moves on
    /// and the last tip's "done" completes it. The Back key steps back through the tips.
    /// </summary>
    public class TutorialClone : UserControl
    {
        private static readonly string[] Steps =
        {
            "Hold and drag the marker on the top picture to the spot you want to copy from.",
            "Tap or drag on the bottom picture to place the spot the copy goes to.",
            "Choose clone and paint on the bottom picture: the top picture is copied there.",
            "Use the switches to erase or revert what you painted, or to move, scale and turn the copy."
        };

        private readonly TextBlock _text;
        private readonly Button _btnNext;
        private int _step;

        public event CompletedHandler TutorialCompleted;

        public TutorialClone()
        {
            var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(24) };
            _text = new TextBlock { TextWrapping = TextWrapping.Wrap, Foreground = new SolidColorBrush(Colors.White) };
            _btnNext = new Button { Name = "btnTutorialNext" };
            _btnNext.Click += btnNext_Click;
            panel.Children.Add(_text);
            panel.Children.Add(_btnNext);

            var root = new Grid { Background = new SolidColorBrush(Color.FromArgb(0xCC, 0, 0, 0)) };
            root.Children.Add(panel);
            Content = root;

            ShowStep(0);
        }

        /// <summary>
        /// Shows the tutorial again from its first tip.
        /// </summary>
        public void Restart()
        {
            Visibility = Visibility.Visible;
            ShowStep(0);
        }

        /// <summary>
        /// Goes one tip back; false when the first tip is already shown.
        /// </summary>
        public bool ShowPreviousStep()
        {
            if (_step == 0)
                return false;

            ShowStep(_step - 1);
            return true;
        }

        private void ShowStep(int step)
        {
            _step = step;
            _text.Text = Steps[_step];
            _btnNext.Content = _step == Steps.Length - 1 ? "done" : "next";
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (_step < Steps.Length - 1)
            {
                ShowStep(_step + 1);
            }
            else if (TutorialCompleted != null)
            {
                TutorialCompleted();
            }
        }
    }
}
