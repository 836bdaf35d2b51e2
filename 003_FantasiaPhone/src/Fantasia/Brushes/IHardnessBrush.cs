namespace Fantasia.Brushes
{
    public interface IHardnessBrush
    {
        /// <summary>
        /// 0 is the softest edge, 1 the hardest.
        /// </summary>
        float Hardness { get; set; }
    }
}
