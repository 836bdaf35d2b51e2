namespace FantasiaPhone
{
    /// <summary>
    /// How an AppBarItem behaves when tapped.
    /// </summary>
    public enum AppBarItemType
    {
        Button,
        CheckBox,
        RadioButton,
    }
}
