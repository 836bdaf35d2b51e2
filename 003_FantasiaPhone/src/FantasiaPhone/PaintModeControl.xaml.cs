/*
 * Keeps a brush mode in step with a group of radio buttons and raises BrushModeChanged whether the
 * mode is set from code or picked by the user. The BrushMode setter checks the matching button
 * while _isSettingMode is true, so the Checked handlers return early. A set from code therefore
 * raises the event once, from the setter, and not again from a handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Fantasia.Brushes;

namespace FantasiaPhone
{
    public partial class PaintModeControl : UserControl
    {

        public event NotificationHandler BrushModeChanged;
        BrushMode _mode;
        bool _isSettingMode = false;

        public PaintModeControl()
        {
            InitializeComponent();



        }

        public void EnableSmearOption(bool shouldBeVisible)
        {
            if (shouldBeVisible)            
                radioSmear.Visibility = Visibility.Visible;
            else
                radioSmear.Visibility = Visibility.Collapsed;

        }

        public BrushMode BrushMode
        {
            get
            {
                return _mode;
            }
            set
            {
                _isSettingMode = true;

                _mode = value;

                switch (_mode)
                {
                    case BrushMode.Solid:
                    // Highlights has no button of its own and shows as the color button, but the
                    // getter still returns Highlights because _mode keeps the assigned value.
                    case BrushMode.Highlights:
                        this.radioColor.IsChecked = true;
                        break;
                    case BrushMode.Rainbow:
                        this.radioRainbow.IsChecked = true;
                        break;
                    case BrushMode.Smear:
                        this.radioSmear.IsChecked = true;
                        break;
                    default:
                        // The flag is cleared before throwing so that later user clicks are not
                        // ignored; _mode already holds the unknown value at this point.
                        _isSettingMode = false;
                        throw new ArgumentException("Unknown brush mode: " + _mode);
                }

                _isSettingMode = false;
                // The event is raised on every set, even when the new value equals the old one.
                if (BrushModeChanged != null)
                    BrushModeChanged();
            }
        }

        private void radioColor_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSettingMode)
                return;
            
            // A user check of the color button always yields Solid, never Highlights.
            _mode = BrushMode.Solid;

            if (BrushModeChanged != null)
                BrushModeChanged();

        }
        private void radioRainbow_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSettingMode)
                return;

            _mode = BrushMode.Rainbow;

            if (BrushModeChanged != null)
                BrushModeChanged();
        }
        private void radioSmear_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSettingMode)
                return;

            _mode = BrushMode.Smear;

            if (BrushModeChanged != null)
                BrushModeChanged();
        }
        
    }
}
