using System.Windows.Controls;
using System.Windows.Media;

namespace FantasiaPhone
{
    /// <summary>
    /// A collage layout drawn in code: its picture slots, their hit areas, and the control that
    /// draws the frame over them.
    /// </summary>
    public interface IFrameOrCollage
    {
        Geometry[] CreatePlaceholders(double width, double height);
        Geometry[] CreateSelectionClips(double width, double height);
        UserControl GetControl();
        void SetDisplayTransform(double scale, double translateX, double translateY);
    }
}
