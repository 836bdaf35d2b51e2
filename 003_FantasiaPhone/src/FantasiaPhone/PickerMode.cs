namespace FantasiaPhone
{
    /// <summary>
    /// What a held finger on an ImageFrame does: nothing, pick a colour, or place one of the target
    /// markers (held to grab one, dragging it, or markers shown while none is dragged).
    /// </summary>
    public enum PickerMode
    {
        None,
        ColorOnHold,
        TargetOnHold,
        TargetActive,
        TargetInactive,
    }
}
