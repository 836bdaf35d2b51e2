/*
 * How the main page shows its bar: shown, or hidden two ways.
 */
namespace FantasiaPhone
{
    public enum FullscreenState
    {
        Fullscreen = 0,
        MainBarShowing,
        MainBarHiddenDrawingOnTop
    }
}
