namespace FantasiaPhone
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;

    // For displaying and storing saved colors and recent colors
    // Provides the ability to save colors (so you can use them in your paintings when you need it) and to recall recent colors (so you don't forget how to find a favourite color)
    public partial class RecentSavedColorsControl : StackPanel
    {
        // Need a bidirectional reference to this object
        public CustomWheelColorPicker ColorPicker;

        public RecentSavedColorsControl()
        {
            InitializeComponent();
            InitSavedAndRecentColors();
        }

        // Set up the 9 rectangles (4 recent + 5 saved) and the mouse left button event
        private void InitSavedAndRecentColors()
        {
            // One handler serves all nine rectangles; the Tag set below tells it which slot was
            // tapped.
            MouseButtonEventHandler handler = new MouseButtonEventHandler(rect_MouseLeftButtonDown);

            // The recent rectangles are tagged in reverse, so rec1 shows slot 5 and rec4 shows
            // slot 2; indexes 0 and 1 are not shown here.
            rec1.MouseLeftButtonDown += handler; rec1.Tag = 5;
            // The Fill is the shared brush object, so changing that brush's Color later repaints
            // this rectangle without setting Fill again.
            rec1.Fill = Globals.RecentAndSavedBrushes[5];

            rec2.MouseLeftButtonDown += handler; rec2.Tag = 4;
            rec2.Fill = Globals.RecentAndSavedBrushes[4];

            rec3.MouseLeftButtonDown += handler; rec3.Tag = 3;
            rec3.Fill = Globals.RecentAndSavedBrushes[3];

            rec4.MouseLeftButtonDown += handler; rec4.Tag = 2;
            rec4.Fill = Globals.RecentAndSavedBrushes[2];

            r1.MouseLeftButtonDown += handler; r1.Tag = 6;
            r1.Fill = Globals.RecentAndSavedBrushes[6];

            r2.MouseLeftButtonDown += handler; r2.Tag = 7;
            r2.Fill = Globals.RecentAndSavedBrushes[7];

            r3.MouseLeftButtonDown += handler; r3.Tag = 8;
            r3.Fill = Globals.RecentAndSavedBrushes[8];

            r4.MouseLeftButtonDown += handler; r4.Tag = 9;
            r4.Fill = Globals.RecentAndSavedBrushes[9];

            r5.MouseLeftButtonDown += handler; r5.Tag = 10;
            r5.Fill = Globals.RecentAndSavedBrushes[10];
        }

        // Tag is the index of the rectangle's color in the global recent/saved lists
        // Indexes 2-5 are the 4 recent colors, indexes 6-10 are the 5 saved colors
        private void rect_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Rectangle r = (Rectangle)sender;
            // Tag was boxed as an int above, so this unboxing cast only works while tags stay
            // ints.
            int index = (int)r.Tag;

            // If you are saving a new color, the chkSave will be checked by the user first (animation given to make it look like it's wobbling)
            // Then when you click a saved rectangle, the current color will save in that slot instead of altering the ColorPicker control
            if (index >= 6 && chkSave.IsChecked == true)
            {
                // The wheel position and fine offsets are stored with the colour so that recalling
                // the slot can restore the picker pointer exactly.
                Globals.RecentAndSavedColors[index].Color = ColorPicker.Color;
                Globals.RecentAndSavedColors[index].X = ColorPicker.ColorX;
                Globals.RecentAndSavedColors[index].Y = ColorPicker.ColorY;
                Globals.RecentAndSavedColors[index].FineX = ColorPicker.ColorFineX;
                Globals.RecentAndSavedColors[index].FineY = ColorPicker.ColorFineY;

                // Updating the shared brush repaints the tapped rectangle at once.
                Globals.RecentAndSavedBrushes[index].Color = ColorPicker.Color;
                // Unchecking also stops the wiggle animation through chkSave_Unchecked, so one
                // save uses up the save mode.
                chkSave.IsChecked = false;
            }
            // If you are not saving a new color, then the pointer shown on the ColorPicker control will change
            else
            {
                ColorPicker.SetColorWheelCoords(Globals.RecentAndSavedColors[index].X, Globals.RecentAndSavedColors[index].Y);
                ColorPicker.ColorFineX = Globals.RecentAndSavedColors[index].FineX;
                ColorPicker.ColorFineY = Globals.RecentAndSavedColors[index].FineY;

                // Setting the coordinates directly may not raise a change, so listeners are told
                // explicitly once the fine values are set too.
                ColorPicker.InvokeColorChanged();
            }
        }

        private void chkSave_Checked(object sender, RoutedEventArgs e)
        {
            animWiggle.Begin();
        }

        private void chkSave_Unchecked(object sender, RoutedEventArgs e)
        {
            animWiggle.Stop();
        }
    }
}
