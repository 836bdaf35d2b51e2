/*
 * Implemented by brushes whose spacing can be read and set as a float.
 */
namespace Fantasia.Brushes
{
    public interface ISpacingBrush
    {
        float Spacing { get; set; }
    }
}
