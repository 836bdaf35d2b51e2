using System;

namespace Fantasia
{
    /// <summary>
    /// The difference between a byte opacity mask and a live int mask, stored as runs of XOR
    /// values. The live values are clamped to 0..255 first, exactly as ImageData.ClampAndCopyArray
    /// does (so a value carrying the dirty bit counts as 255), which makes applying the diff to the
    /// base give what the clamped copy writes. Applying it again restores the base.
    /// </summary>
    public class DiffArrayByte
    {
        private const int MAX_MERGED_GAP = 8;
        private const int OBJECT_OVERHEAD_BYTES = 48;

        // Pairs of (start index, length), then the XOR values of all runs one after the other.
        private readonly int[] _runs;
        private readonly byte[] _values;

        public DiffArrayByte(byte[] baseArr, int[] currentMask)
        {
            if (baseArr.Length != currentMask.Length)
            {
                throw new ArgumentException("Arrays differ in length: " + baseArr.Length + " and " + currentMask.Length);
            }

            int len = baseArr.Length;

            int runCount = 0;
            int valueCount = 0;
            int i = 0;
            while (i < len)
            {
                if (baseArr[i] == Clamp(currentMask[i]))
                {
                    i++;
                    continue;
                }
                int end = FindRunEnd(baseArr, currentMask, i);
                runCount++;
                valueCount += end - i;
                i = end;
            }

            _runs = new int[runCount * 2];
            _values = new byte[valueCount];

            int r = 0;
            int v = 0;
            i = 0;
            while (i < len)
            {
                if (baseArr[i] == Clamp(currentMask[i]))
                {
                    i++;
                    continue;
                }
                int end = FindRunEnd(baseArr, currentMask, i);
                _runs[r++] = i;
                _runs[r++] = end - i;
                for (; i < end; i++)
                {
                    _values[v++] = (byte)(baseArr[i] ^ Clamp(currentMask[i]));
                }
            }
        }

        /// <summary>
        /// The same clamp as ImageData.ClampAndCopyArray.
        /// </summary>
        private static byte Clamp(int v)
        {
            if (v < 0) v = 0;
            if (v > 255) v = 255;
            return (byte)v;
        }

        /// <summary>
        /// A new run costs 8 bytes, so gaps of up to 8 equal entries are stored as zeros instead.
        /// </summary>
        private static int FindRunEnd(byte[] baseArr, int[] currentMask, int start)
        {
            int len = baseArr.Length;
            int end = start + 1;
            while (end < len)
            {
                if (baseArr[end] != Clamp(currentMask[end]))
                {
                    end++;
                    continue;
                }

                int next = end + 1;
                while (next < len && next - end <= MAX_MERGED_GAP && baseArr[next] == Clamp(currentMask[next]))
                {
                    next++;
                }
                if (next < len && next - end <= MAX_MERGED_GAP)
                {
                    end = next;
                    continue;
                }
                break;
            }
            return end;
        }

        /// <summary>
        /// Applies the difference to target in place; applying it twice leaves target unchanged.
        /// </summary>
        public void GetDataAfterApplyingDifference(byte[] target)
        {
            int v = 0;
            int runsLength = _runs.Length;
            for (int r = 0; r < runsLength; r += 2)
            {
                int i = _runs[r];
                int end = i + _runs[r + 1];
                for (; i < end; i++)
                {
                    target[i] ^= _values[v++];
                }
            }
        }

        public int GetApproximateSize()
        {
            return _runs.Length * sizeof(int) + _values.Length + OBJECT_OVERHEAD_BYTES;
        }
    }
}
