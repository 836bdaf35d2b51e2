/*
 * Implemented by brushes that have a BrushMode; IsSupported reports whether a given mode applies.
 */
namespace Fantasia.Brushes
{
    public interface IModeBrush
    {
        BrushMode Mode { get; set; }

        bool IsSupported(BrushMode mode);
    }
}
