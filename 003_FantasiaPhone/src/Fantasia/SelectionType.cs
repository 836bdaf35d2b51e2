/*
 * Whether there is a selection, and if so, geometry or opacity mask.
 */
namespace Fantasia
{
    public enum SelectionType
    {
        None = 0,
        Geometry,
        OpacityMask
    }
}
