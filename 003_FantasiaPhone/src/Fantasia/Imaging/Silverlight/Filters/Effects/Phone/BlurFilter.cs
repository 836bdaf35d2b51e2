namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Softens the picture: every pixel becomes a weighted average of its neighbours within about
    /// Radius pixels, so neighbouring pixels differ less.
    /// </summary>
    public class BlurFilter : SilverlightFilter
    {
        public BlurFilter()
        {
            Radius = 4;
        }

        /// <summary>
        /// In pixels; 0 leaves the picture as it is.
        /// </summary>
        public int Radius { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            SpatialFilterHelper.Blur(source, target, Width, Height, Radius);
        }
    }
}
