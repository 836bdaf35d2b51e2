namespace Fantasia.Imaging.Silverlight.Filters.Effects.Phone
{
    /// <summary>
    /// Takes the red out where red dominates: a pixel whose red is more than Threshold times its
    /// green and its blue gets the average of green and blue as its red, which turns red pupils
    /// dark. Other pixels stay as they are.
    /// </summary>
    public class RedEyesFixFilter : SilverlightFilter
    {
        public RedEyesFixFilter()
        {
            Threshold = 1.6;
        }

        public double Threshold { get; set; }

        protected override void ApplyToPixels(int[] source, int[] target)
        {
            for (int i = 0; i < source.Length; i++)
            {
                int p = source[i];
                int r = (p >> 16) & 0xff;
                int g = (p >> 8) & 0xff;
                int b = p & 0xff;
                if (r > Threshold * (g > b ? g : b))
                {
                    p = (int)(p & 0xff00ffff) | (g + b) / 2 << 16;
                }
                target[i] = p;
            }
        }
    }
}
