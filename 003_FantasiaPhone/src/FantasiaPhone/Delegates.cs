using System.Windows;
using System.Windows.Media;

namespace FantasiaPhone
{
    public delegate void NotificationHandler();

    public delegate void ColorSelectedHandler(UIElement sender, Color color);

    public delegate void StateChangedHandler(SwitchState newState);

    /// <summary>
    /// True while a slider is dragged, false when the drag ends.
    /// </summary>
    public delegate void PreviewEventHandler(bool isPreviewing);
}
