/*
 * Ways a brush can lay down its colour: solid, highlights, rainbow or smear.
 */
namespace Fantasia.Brushes
{
    public enum BrushMode
    {
        Solid = 0,
        Highlights,
        Rainbow,
        Smear
    }
}
