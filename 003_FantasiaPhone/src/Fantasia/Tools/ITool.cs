namespace Fantasia.Tools
{
    /// <summary>
    /// Implemented by Tool. Nothing in the project calls a tool through this interface (ImageFrame
    /// holds a Tool), so it declares no members.
    /// </summary>
    public interface ITool
    {
    }
}
