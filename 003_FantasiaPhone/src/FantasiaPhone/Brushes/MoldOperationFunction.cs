namespace FantasiaPhone.Brushes
{
    /// <summary>
    /// The kind of a recorded MoldOperation, replayed by MoldTool.
    /// </summary>
    public enum MoldOperationFunction
    {
        SetBrushMode = 0,
        Multiply,
        Invert,
        Reset,
        MouseEnter,
        MouseLeftButtonDown,
        MouseMove,
        MouseLeftButtonUp,
        Displace
    }
}
