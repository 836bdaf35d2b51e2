namespace FantasiaPhone
{
    /// <summary>
    /// Slider values remembered for one brush face. A Size of 0 means nothing was stored yet; an entry is stored
    /// whole, every slider's value in it.
    /// </summary>
    public struct BrushFaceSettings
    {
        public float Size;
        public float Jitter;
        public float Hardness;
        public byte Opacity;
        public float Spacing;
    }
}
