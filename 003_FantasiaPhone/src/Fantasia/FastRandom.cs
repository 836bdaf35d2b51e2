using System;

namespace Fantasia
{
    /// <summary>
    /// Cheap xorshift generator for per-dab jitter, where System.Random is too slow. Not for
    /// anything that needs good statistics.
    /// </summary>
    public class FastRandom
    {
        private uint _state;

        public FastRandom()
        {
            _state = (uint)Environment.TickCount | 1;
        }

        /// <summary>
        /// Returns 0..maxExclusive-1, or 0 when maxExclusive is 0 or less.
        /// </summary>
        public int Next(int maxExclusive)
        {
            if (maxExclusive <= 0)
            {
                return 0;
            }

            uint x = _state;
            x ^= x << 13;
            x ^= x >> 17;
            x ^= x << 5;
            _state = x;

            return (int)((ulong)x * (uint)maxExclusive >> 32);
        }
    }
}
