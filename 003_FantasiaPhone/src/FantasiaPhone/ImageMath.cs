using System;

namespace FantasiaPhone
{
    public static class ImageMath
    {
        /// <summary>
        /// Rounds half away from zero, so 2.5 gives 3 and -2.5 gives -3. NaN gives 0, and values
        /// outside the int range are clamped to it.
        /// </summary>
        public static int RobustRound(double value)
        {
            if (double.IsNaN(value))
            {
                return 0;
            }

            double rounded = Math.Round(value, MidpointRounding.AwayFromZero);
            if (rounded >= int.MaxValue)
            {
                return int.MaxValue;
            }
            if (rounded <= int.MinValue)
            {
                return int.MinValue;
            }
            return (int)rounded;
        }
    }
}
