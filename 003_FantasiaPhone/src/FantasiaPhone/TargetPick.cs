using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FantasiaPhone
{
    /// <summary>
    /// The marker ImageFrame places at a target: a cross centred on the marker's position, with a
    /// circle around it unless it is simple. The active marker (the one being moved) is opaque, the
    /// others are half transparent.
    /// </summary>
    public class TargetPick : UserControl
    {
        private const double CIRCLE_SIZE = 60;
        private const double CROSS_SIZE = 24;
        private const double INACTIVE_OPACITY = 0.5;

        private readonly Ellipse _circle;
        private bool _isActive;
        private bool _isSimple;

        public TargetPick()
        {
            var brush = new SolidColorBrush(Colors.White);
            var root = new Canvas();

            _circle = new Ellipse { Width = CIRCLE_SIZE, Height = CIRCLE_SIZE, Stroke = brush, StrokeThickness = 3 };
            Canvas.SetLeft(_circle, -CIRCLE_SIZE / 2);
            Canvas.SetTop(_circle, -CIRCLE_SIZE / 2);
            root.Children.Add(_circle);

            root.Children.Add(new Line { X1 = -CROSS_SIZE / 2, X2 = CROSS_SIZE / 2, Stroke = brush, StrokeThickness = 2 });
            root.Children.Add(new Line { Y1 = -CROSS_SIZE / 2, Y2 = CROSS_SIZE / 2, Stroke = brush, StrokeThickness = 2 });

            Content = root;
            Opacity = INACTIVE_OPACITY;
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                Opacity = _isActive ? 1 : INACTIVE_OPACITY;
            }
        }

        /// <summary>
        /// A simple marker shows only the cross.
        /// </summary>
        public bool IsSimple
        {
            get { return _isSimple; }
            set
            {
                _isSimple = value;
                _circle.Visibility = _isSimple ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
