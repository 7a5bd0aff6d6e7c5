using System.Collections.Generic;

namespace com.sap.nw.nwbc.util.trace
{
    /// <summary>
    /// Bit mask of the key performance indicators to record for a measurement or footprint.
    /// </summary>
    public class PerformanceKpiBits
    {
        /// <summary>Record the elapsed time from start to end.</summary>
        public const int END_TO_END_RESPONSE_TIME = 1;

        /// <summary>Record the change of managed memory and processor time.</summary>
        public const int CPU_MEMORY_CHANGES = 2;

        private int _bits;

        /// <summary>
        /// Creates an empty mask.
        /// </summary>
        public PerformanceKpiBits()
        {
        }

        /// <summary>
        /// Adds the given bits to the mask.
        /// </summary>
        public void Set(int bits)
        {
            _bits |= bits;
        }

        /// <summary>
        /// The bits set so far.
        /// </summary>
        internal int Bits => _bits;

        /// <summary>
        /// True when all of the given bits are set.
        /// </summary>
        internal bool IsSet(int bits)
        {
            return bits != 0 && (_bits & bits) == bits;
        }

        /// <summary>
        /// Names of the bits set, e.g. "END_TO_END_RESPONSE_TIME|CPU_MEMORY_CHANGES".
        /// </summary>
        public override string ToString()
        {
            var names = new List<string>();
            if (IsSet(END_TO_END_RESPONSE_TIME))
            {
                names.Add(nameof(END_TO_END_RESPONSE_TIME));
            }

            if (IsSet(CPU_MEMORY_CHANGES))
            {
                names.Add(nameof(CPU_MEMORY_CHANGES));
            }

            var unknown = _bits & ~(END_TO_END_RESPONSE_TIME | CPU_MEMORY_CHANGES);
            if (unknown != 0)
            {
                names.Add("0x" + unknown.ToString("X"));
            }

            return names.Count > 0 ? string.Join("|", names) : "none";
        }
    }
}
