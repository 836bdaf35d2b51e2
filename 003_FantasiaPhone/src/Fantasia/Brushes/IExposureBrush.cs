/*
 * Implemented by brushes whose exposure can be read and set as a float.
 */
namespace Fantasia.Brushes
{
    public interface IExposureBrush
    {
        float Exposure { get; set; }
    }
}
