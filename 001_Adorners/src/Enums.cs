using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Adorners
{
    /// <summary>
    /// Fixed aspect presets for the crop frame, plus one free-form choice. The short names are the
    /// same presets under the names the crop selector and the crop dialog use.
    /// </summary>
    public enum CropRegion
    {
        Phone,
        Square,
        Desktop4by3,
        Movie16by9,
        FacebookCover851x315,
        FreeForm,

        Wallpaper = Phone,
        Sq1_1 = Square,
        Desktop = Desktop4by3,
        CaptionPic = Desktop4by3,
        Movie = Movie16by9,
        HDScreen = Movie16by9,
        FacebookCover = FacebookCover851x315,
        Facebook = FacebookCover851x315,
        Original = FreeForm,
        Free = FreeForm,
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
    /// Scaling modes, each with a horizontal and a vertical variant; the upper-case names are the
    /// same modes.
    /// </summary>
    public enum FitOp
    {
        Fit,
        FitVert,
        Fill,
        FillVert,

        FIT = Fit,
        FITVERT = FitVert,
        FILL = Fill,
        FILLVERT = FillVert,
    }
}
