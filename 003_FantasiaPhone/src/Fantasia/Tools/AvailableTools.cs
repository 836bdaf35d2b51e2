/*
 * Static tool instances made once: two separate brush tools, a mold tool and an opacity layer
 * tool.
 */
namespace Fantasia.Tools
{
    public static class AvailableTools
    {
        public static BrushTool Brush = new BrushTool();
        public static BrushTool PreviewBrush = new BrushTool();
        public static MoldTool Mold = new MoldTool();
        public static OpacityLayerTool OpacityLayerBrush = new OpacityLayerTool();
    }
}
