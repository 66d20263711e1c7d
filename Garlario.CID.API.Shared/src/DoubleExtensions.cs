/*
 * Comparisons of doubles that allow a given tolerance.
 */
using System;

namespace Garlario.CID.API.Shared
{
    public static class DoubleExtensions
    {
        public static bool AlmostEquals(this double double1, double double2, double epsilon)
        {
            return Math.Abs(double1 - double2) <= epsilon;
        }

        public static bool IsGreaterThan(this double double1, double double2, double epsilon)
        {
            return double1 - double2 > epsilon;
        }

        public static bool IsLessThan(this double double1, double double2, double epsilon)
        {
            // Returns true only when double1 is below double2 by more than epsilon: 1.0 against
            // 1.05 with epsilon 0.1 gives false, while 0.8 against 1.0 gives true.
            return double1 - double2 < -1*epsilon;
        }
    }
}
