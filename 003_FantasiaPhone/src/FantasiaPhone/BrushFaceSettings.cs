namespace FantasiaPhone
{
    /// <summary>
    /// Slider values remembered for one brush face. A Size of 0 means nothing was stored yet.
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
