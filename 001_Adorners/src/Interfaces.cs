/*
 * Contracts between an adorner and its parts. A frame is told when it is attached, detached,
 * zoomed or resized. A cursor is shown by type and sized, placed and rotated. An adorned object
 * exposes its angle, position and size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Adorners
{
    public interface IAdornerFrame
    {
        void Attached();
        void Detached();
        void SetZoom(double newZoomLevel);
        void SizeChanged(double newWidth, double newHeight);
    }

    public interface ICursor
    {
        void Show(CursorType type);
        void SetSize(double width, double height);
        void SetPos(double x, double y);
        void SetAngle(double angleDegrees);
        double Zoom { get; set; }
        float OneOverZoom { get; }
    }

    public interface IAdornedObject
    {
        double Angle { get; set; }
        double X { get; set; }
        double Y { get; set; }
        double ObjectWidth { get; set; }
        double ObjectHeight { get; set; }
    }
}
