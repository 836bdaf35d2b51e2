/*
 * What a displacement brush does: bloat, shrink, move or repair.
 */
namespace FantasiaPhone.Brushes
{
    public enum DisplacementBrushMode
    {
        Bloat = 0,
        Shrink,
        Move,
        Repair
    }
}
