/*
 * Signed relative turn in degrees, kept exactly as given with no reduction modulo 360, so 720
 * stays 720. The sign gives the direction: negative is clockwise, positive counterclockwise, and
 * zero is neither. Equality allows a difference of Epsilon degrees, while > and < compare raw
 * values.
 */
using System;
using System.Globalization;

namespace Garlario.MAP.Common.Units
{
    public struct Rotation : IEquatable<Rotation>
    {
        public static readonly Rotation None = FromDegrees(0.0);
        private const int NumberOfDecimals = 3;

        public const double Epsilon = 0.0005;

        public double RelativeDegrees { get; }

        /// <summary>
        /// Exactly 0 makes both IsClockwise and IsCounterClockwise false, yet a tiny value such as
        /// 0.0001 equals None and still reports a direction.
        /// </summary>
        public bool IsClockwise => RelativeDegrees < 0;

        public bool IsCounterClockwise => RelativeDegrees > 0;

        private Rotation(double relativeDegrees)
        {
            RelativeDegrees = relativeDegrees;
        }

        public bool Equals(Rotation other)
        {
            return Math.Abs(RelativeDegrees - other.RelativeDegrees) < Epsilon;
        }

        public static Rotation operator -(Rotation a)
        {
            // Negation reverses direction: 30 counterclockwise becomes -30, which is clockwise.
            return FromDegrees(-a.RelativeDegrees);
        }

        public static bool operator ==(Rotation a, Rotation b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Rotation a, Rotation b)
        {
            return !(a == b);
        }

        public static bool operator >(Rotation a, Rotation b)
        {
            return a.RelativeDegrees > b.RelativeDegrees;
        }

        public static bool operator <(Rotation a, Rotation b)
        {
            return a.RelativeDegrees < b.RelativeDegrees;
        }

        public static bool operator >=(Rotation a, Rotation b)
        {
            // Tolerant equality widens >=: 5.0002 >= 5.0004 is true because the two differ by less
            // than Epsilon.
            return a > b || a == b;
        }

        public static bool operator <=(Rotation a, Rotation b)
        {
            return a < b || a == b;
        }

        public static Rotation FromDegrees(double relativeDegrees)
        {
            return new Rotation(relativeDegrees);
        }

        public override string ToString()
        {
            return $"[{RelativeDegrees.ToString($"N{NumberOfDecimals}", CultureInfo.InvariantCulture)}°]";
        }

        public override bool Equals(object obj)
        {
            return obj is Rotation && Equals((Rotation) obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
