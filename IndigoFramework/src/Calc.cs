/*
 * Helpers that turn floating values into whole numbers and keep values inside a range.
 */
using System;

namespace Indigo.Framework
{
    /// <summary>
    /// Rounding and clamping to whole numbers.
    /// </summary>
    public static class Calc
    {
        /// <summary>
        /// Halves round away from zero, so 0.5 gives 1.
        /// </summary>
        public static int Round(this double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static int Round(this float value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static int Floor(float value)
        {
            // Floor goes toward negative infinity, so -1.5f gives -2, where a plain (int) cast
            // would give -1.
            return (int)Math.Floor(value);
        }

        public static int Clamp(int value, int min, int max)
        {
            // With min above max, the min test runs first, so values below min give min and all
            // others give max.
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}
