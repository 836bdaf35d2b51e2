namespace Fantasia.Imaging
{
    /// <summary>
    /// A dialog's answer; uiDismissed tells whether the dialog's own UI closed it.
    /// </summary>
    public delegate void DialogResultHandler(IDialog sender, ResultType result, bool uiDismissed);
}
