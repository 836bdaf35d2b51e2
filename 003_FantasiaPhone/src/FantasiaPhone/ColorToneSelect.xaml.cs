/*
 * Lets the user choose one of three color tones with radio buttons and raises ColorToneChanged
 * when the tone is set from code or picked by a click. The ColorTone setter checks the matching
 * button under a guard flag, so the Checked handlers skip it and the setter raises the event
 * itself.
 */
using Fantasia.Brushes;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FantasiaPhone
{
    public partial class ColorToneSelect : UserControl
    {
        /// <summary>
        /// True only while the setter is checking a radio button, so the Checked handlers do not
        /// raise a second event.
        /// </summary>
        private bool _isSettingTone;
        public event NotificationHandler ColorToneChanged;
        private ColorTone _tone;

        public ColorToneSelect()
        {
            InitializeComponent();
        }

        public ColorTone ColorTone
        {
            get { return _tone; }
            set
            {
                _isSettingTone = true;
                _tone = value;
                switch (_tone)
                {
                    case ColorTone.Highlights:
                        radioHigh.IsChecked = true;
                        break;
                    case ColorTone.Midtones:
                        radioMid.IsChecked = true;
                        break;
                    case ColorTone.Shadows:
                        radioShadow.IsChecked = true;
                        break;
                    default:
                        // Clears the guard before throwing so later clicks still update the tone,
                        // although _tone already holds the unknown value.
                        _isSettingTone = false;
                        throw new ArgumentException("Unknown color tone: " + _tone);
                }
                _isSettingTone = false;
                if (ColorToneChanged != null)
                    ColorToneChanged();
            }
        }

        private void radioHigh_Checked(object sender, RoutedEventArgs e)
        {
            // Ignore checks caused by the ColorTone setter.
            if (_isSettingTone) return;
            _tone = ColorTone.Highlights;
            if (ColorToneChanged != null)
                ColorToneChanged();
        }

        private void radioMid_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSettingTone) return;
            _tone = ColorTone.Midtones;
            if (ColorToneChanged != null)
                ColorToneChanged();
        }

        private void radioShadow_Checked(object sender, RoutedEventArgs e)
        {
            if (_isSettingTone) return;
            _tone = ColorTone.Shadows;
            if (ColorToneChanged != null)
                ColorToneChanged();
        }
    }

}
