/*
 * Every kind of brush, from sketch pens and furs to paint, light and retouching brushes; NotSet,
 * with value 0, means none is chosen.
 */
namespace Fantasia.Brushes
{
    public enum BrushType
    {
        NotSet = 0,
        Sketch,
        Rainbow,
        AdvancedFur,
        BasicFurball,
        OldPen,
        Eraser,
        Paint,
        DirtyPaint,
        Squares,
        TwistedSquares,
        EyeColorEyeliner,
        Makeup,
        Tint,
        FairyLights,
        Highlighter,
        Light,
        Hdr,
        Dodge,
        Burn,
        Smudge
    }
}
