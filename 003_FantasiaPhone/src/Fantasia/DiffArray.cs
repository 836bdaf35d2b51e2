using System;

namespace Fantasia
{
    /// <summary>
    /// The difference between two equally long pixel arrays, stored as runs of XOR values.
    /// Applying it turns the first array into the second and, applied again, turns it back, so
    /// one diff serves both redo and undo on a shared base array. It keeps no reference to the
    /// arrays it was built from.
    /// </summary>
    public class DiffArray
    {
        /// <summary>
        /// Two equal entries between runs cost less as stored zeros than as a new run (start and
        /// length), so such gaps are merged into the run.
        /// </summary>
        private const int MAX_MERGED_GAP = 2;
        private const int OBJECT_OVERHEAD_BYTES = 48;

        // Pairs of (start index, length), then the XOR values of all runs one after the other.
        private readonly int[] _runs;
        private readonly int[] _values;

        public DiffArray(int[] baseArr, int[] current)
        {
            if (baseArr.Length != current.Length)
            {
                throw new ArgumentException("Arrays differ in length: " + baseArr.Length + " and " + current.Length);
            }

            int len = baseArr.Length;

            // First pass counts, second pass fills, so no growing lists are needed.
            int runCount = 0;
            int valueCount = 0;
            int i = 0;
            while (i < len)
            {
                if (baseArr[i] == current[i])
                {
                    i++;
                    continue;
                }
                int end = FindRunEnd(baseArr, current, i);
                runCount++;
                valueCount += end - i;
                i = end;
            }

            _runs = new int[runCount * 2];
            _values = new int[valueCount];

            int r = 0;
            int v = 0;
            i = 0;
            while (i < len)
            {
                if (baseArr[i] == current[i])
                {
                    i++;
                    continue;
                }
                int end = FindRunEnd(baseArr, current, i);
                _runs[r++] = i;
                _runs[r++] = end - i;
                for (; i < end; i++)
                {
                    _values[v++] = baseArr[i] ^ current[i];
                }
            }
        }

        /// <summary>
        /// Returns the index just past the run starting at a differing entry, with short gaps of
        /// equal entries taken in.
        /// </summary>
        private static int FindRunEnd(int[] baseArr, int[] current, int start)
        {
            int len = baseArr.Length;
            int end = start + 1;
            while (end < len)
            {
                if (baseArr[end] != current[end])
                {
                    end++;
                    continue;
                }

                int next = end + 1;
                while (next < len && next - end <= MAX_MERGED_GAP && baseArr[next] == current[next])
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
        /// Applies the difference to target in place: the base array becomes the current one, and
        /// the current one becomes the base.
        /// </summary>
        public void GetDataAfterApplyingDifference(int[] target)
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
            return (_runs.Length + _values.Length) * sizeof(int) + OBJECT_OVERHEAD_BYTES;
        }
    }
}
