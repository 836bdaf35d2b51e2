/*
 * Implemented by brushes whose opacity can be read and set as a byte.
 */
namespace Fantasia.Brushes
{
    public interface IOpacityBrush
    {
        byte Opacity { get; set; }
    }
}
