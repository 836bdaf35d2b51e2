/*
 * Implemented by brushes whose colour tone can be read and set.
 */
namespace Fantasia.Brushes
{
    public interface IColorToneBrush
    {
        ColorTone ColorTone { get; set; }
    }
}
