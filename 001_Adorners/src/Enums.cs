using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Adorners
{
    /// <summary>
    /// Fixed aspect presets for the crop frame, plus one free-form choice.
    /// </summary>
    public enum CropRegion
    {
        Phone,
        Square,
        Desktop4by3,
        Movie16by9,
        FacebookCover851x315,
        FreeForm,
    }

    /// <summary>
    /// Cursor shapes: System entries match platform cursors, and the rest are drawn cursors for
    /// editing tools.
    /// </summary>
    public enum CursorType
    {
        None,
        Default,
        SystemArrow,
        SystemEraser,
        SystemHand,
        SystemIBeam,
        SystemSizeNS,
        SystemSizeWE,
        SystemStylus,
        SystemWait,
        Size,
        Rotate,
        Move,
        Brush,
        SelectionBrush,
        Crosshair,
        MarkerSelect,
        Hidden,
        MoldTool,
    }

    /// <summary>
    /// What a thumb's drag does to the adorner.
    /// </summary>
    public enum DragType
    {
        Size,
        Rotate,
        Move,
    }

    /// <summary>
    /// Scaling modes, each with a horizontal and a vertical variant.
    /// </summary>
    public enum FitOp
    {
        Fit,
        FitVert,
        Fill,
        FillVert,
    }
}
