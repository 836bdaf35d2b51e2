namespace Fantasia.Brushes
{
    /// <summary>
    /// Marks brushes that paint with the current colour. The colour itself is
    /// ProceduralBrush.Color, so the interface declares no members.
    /// </summary>
    public interface IColorBrush
    {
    }
}
