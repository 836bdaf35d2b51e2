namespace FantasiaPhone
{
    /// <summary>
    /// How the crop picture is placed: filled into the frame, or moved freely by the user.
    /// </summary>
    public enum FillMode
    {
        Free,
        Fill,
    }
}
