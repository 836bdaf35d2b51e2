/*
 * Implemented by brushes with an adjustable jitter amount, given as a float.
 */
namespace Fantasia.Brushes
{
    public interface IJitterBrush
    {
        float Jitter { get; set; }
    }
}
