/*
 * Describes a float interval that is normalized when built and can test membership or pick a
 * random value inside it.
 */
using System;

namespace Core.System
{
    public struct Range
    {
        public readonly float min, max;
        /// <summary>
        /// Either argument order works: NaN becomes 0, the smaller value is min, and infinities are
        /// clamped, so Range(5, -infinity) gives min float.MinValue and max 5.
        /// </summary>
        public Range(float v1, float v2)
        {
            if (float.IsNaN(v1))
                v1 = 0f;
            if (float.IsNaN(v2))
                v2 = 0f;

            min = Math.Min(v1, v2);
            max = Math.Max(v1, v2);
            if (float.IsNegativeInfinity(min))
                min = float.MinValue;
            if (float.IsPositiveInfinity(max))
                max = float.MaxValue;
        }

        public static readonly Range zero = default(Range);

        private static readonly Random random = new Random();
        public bool InRange(float i)
        {
            // A 0..0 range, which is also what zero and default(Range) hold, is treated as
            // unbounded and accepts every value.
            if (this.min == 0 && this.max == 0)
                return true;

            if (i >= min && i <= max)
                return true;
            return false;
        }
        public float RandValue
        {
            get
            {
                // A zero-width range returns min; otherwise NextDouble in [0,1) is scaled, so
                // Range(2, 6) yields values between 2 and 6.
                if (this.max <= this.min)
                    return this.min;

                return (float)random.NextDouble() * (this.max - this.min) + this.min;
            }
        }
    }
}
