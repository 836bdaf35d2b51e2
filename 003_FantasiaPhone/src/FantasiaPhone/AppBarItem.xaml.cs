/*
 * One icon-and-caption entry of a CustomAppBar that acts as a button, check box or radio button,
 * according to ItemType. A press fills the circle and captures the mouse. The release then fires
 * Click, toggles IsChecked, or, for a checked radio item, restores the checked fill. IsChecked
 * updates the visuals, raises Checked or Unchecked, collapses the parent bar and tells it when a
 * radio item was checked.
 */
namespace FantasiaPhone
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
	using Fantasia.Imaging.Silverlight.Utilities;

	public partial class AppBarItem : StackPanel
	{
        public NotificationHandler Checked;
        public NotificationHandler Unchecked;
        public NotificationHandler Click;
        private CustomAppBar _parent;
        /// <summary>
        /// Shared by every item: translucent black marks a checked radio or button item, and solid
        /// black marks a pressed item or a checked check box.
        /// </summary>
        private static SolidColorBrush _checkedBrush = new SolidColorBrush(Color.FromArgb(170, 0, 0, 0));
        private static SolidColorBrush _activeBrush = new SolidColorBrush(Colors.Black);
        internal AppBarItemType ItemType;
        private bool _isChecked;
        private bool _isEnabled = true;
        private bool _isActive;

        public AppBarItem(BitmapImage iconBitmap, string title, AppBarItemType itemType, double extraLeftMargin)
        {
            ItemType = itemType;
            InitializeComponent();
            if (extraLeftMargin != 0)
            {
                Margin = new Thickness(extraLeftMargin, 0, 0, 0);
            }
            imgIcon.Source = iconBitmap;
            underText.Text = title;
        }

        /// <summary>
        /// Until this is called, IsChecked and Click still work, but no bar is collapsed or told of
        /// a checked radio item.
        /// </summary>
        internal void SetParentControl(CustomAppBar parent)
        {
            _parent = parent;
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Setting the current value returns early, so no events fire and the bar is not
                // collapsed.
                if (_isChecked == value)
                    return;
                if (_parent != null)
                    _parent.Collapse();
                _isChecked = value;
                if (_isChecked)
                {
                    if (ItemType == AppBarItemType.CheckBox)
                        circle.Fill = _activeBrush;
                    else circle.Fill = _checkedBrush;
                    if (ItemType == AppBarItemType.RadioButton && _parent != null)
                        _parent.RadioButtonChecked(this);
                    if (Checked != null)
                        Checked();
                }
                else
                {
                    circle.Fill = null;
                    if (Unchecked != null)
                        Unchecked();
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
                // A disabled item is only dimmed to half opacity; the press handler is what keeps
                // it from acting.
                if (_isEnabled)
                {
                    Opacity = 1;
                }
                else
                {
                    Opacity = 0.5;
                }
            }
        }

        private void rootPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A disabled item takes the press, so the bar does not toggle, but neither lights up
            // nor acts on the release.
            if (!_isEnabled)
            {
                e.Handled = true;
                return;
            }
            circle.Fill = _activeBrush;
            // _isActive ties the release to an accepted press, so a release without one, including
            // any on a disabled item, does nothing.
            _isActive = true;
            // With the mouse captured, the release arrives here even if the finger has moved off
            // the item.
            rootPanel.CaptureMouse();
            e.Handled = true;
        }

        private void rootPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isActive)
                return;
            _isActive = false;
            if (ItemType == AppBarItemType.Button)
            {
                if (_parent != null)
                    _parent.Collapse();
                circle.Fill = null;
                if (Click != null)
                    Click();
            }
            else if (ItemType == AppBarItemType.RadioButton && _isChecked)
            {
                // A checked radio item stays checked, so its group keeps one option; only the
                // press fill goes.
                circle.Fill = _checkedBrush;
            }
            else
            {
                // Goes through the property so the fill, the parent notification and the Checked
                // or Unchecked event all happen.
                IsChecked = !_isChecked;
            }
            rootPanel.ReleaseMouseCapture();
        }
    }
}
