namespace FantasiaPhone
{
    /// <summary>
    /// The state of a VerticalSwitch. Option2 is the zero value because the switch's XAML starts in
    /// the option 2 layout; Off hides the selection marks.
    /// </summary>
    public enum SwitchState
    {
        Off = 2,
        Option1 = 1,
        Option2 = 0,
    }
}
