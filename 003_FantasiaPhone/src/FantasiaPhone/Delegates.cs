using System.Windows;
using System.Windows.Media;

namespace FantasiaPhone
{
    public delegate void NotificationHandler();

    public delegate void ColorSelectedHandler(UIElement sender, Color color);

    /// <summary>
    /// Raised while a colour is being picked; returns the colour that was current before.
    /// </summary>
    public delegate Color ColorSelectingWithPreviousHandler(UIElement sender, Color color);

    /// <summary>
    /// Target locations are x,y pairs normalized to the image; targetIndexOrNegative is the target
    /// moved, or -1 when none was.
    /// </summary>
    public delegate void TargetSelectedHandler(bool isInProgress, int targetCount, int targetIndexOrNegative, double[] targets);

    public delegate void ScaleChangedHandler(float newScale);

    public delegate void CompletedHandler();

    public delegate void StateChangedHandler(SwitchState newState);

    /// <summary>
    /// True while a slider is dragged, false when the drag ends.
    /// </summary>
    public delegate void PreviewEventHandler(bool isPreviewing);
}
