/*
 * Represents an angle in degrees, reduced modulo 360 at construction so every value lies strictly
 * between -360 and 360 and keeps the sign of its input. Equality allows a difference of Epsilon
 * degrees, while > and < compare raw degrees, and each arithmetic result goes back through
 * FromDegrees so it is reduced again.
 */
using System;
using System.Globalization;

namespace Garlario.MAP.Common.Units
{
    public readonly struct Angle : IEquatable<Angle>
    {
        public static readonly Angle Zero = FromDegrees(0.0);
        private const int NumberOfDecimals = 3;

        public const double Epsilon = 0.0005;

        public double InDegrees { get; }

        public double InRadians => ToRadians(InDegrees);

        public static bool operator ==(Angle a, Angle b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Angle a, Angle b)
        {
            return !(a == b);
        }

        public static bool operator >(Angle a, Angle b)
        {
            return a.InDegrees > b.InDegrees;
        }

        public static bool operator <(Angle a, Angle b)
        {
            return a.InDegrees < b.InDegrees;
        }

        /// <summary>
        /// Combines a raw comparison with tolerant equality: for 10.0002 and 10.0004, &gt; is false
        /// but == is true, so &gt;= is true.
        /// </summary>
        public static bool operator >=(Angle a, Angle b)
        {
            return a > b || a == b;
        }

        public static bool operator <=(Angle a, Angle b)
        {
            return a < b || a == b;
        }

        /// <summary>
        /// The sum is reduced again, e.g. 350 + 20 gives 370, stored as 10.
        /// </summary>
        public static Angle operator +(Angle a, Angle b)
        {
            return FromDegrees(a.InDegrees + b.InDegrees);
        }

        public static Angle operator -(Angle a, Angle b)
        {
            return FromDegrees(a.InDegrees - b.InDegrees);
        }

        private Angle(double angleInDegrees)
        {
            // The C# double remainder keeps the dividend's sign: 370 becomes 10, -370 becomes -10,
            // and -90 stays -90 rather than becoming 270.
            InDegrees = angleInDegrees % 360;
        }

        public static Angle FromDegrees(double angleInDegrees)
        {
            return new Angle(angleInDegrees);
        }

        public static Angle FromRadians(double angleInRadians)
        {
            return new Angle(ToDegrees(angleInRadians));
        }

        public static double ToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public override string ToString()
        {
            // Invariant "N3" formatting, e.g. 12.3456 degrees prints as "[12.346°]".
            return $"[{InDegrees.ToString($"N{NumberOfDecimals}", CultureInfo.InvariantCulture)}°]";
        }

        #region IEquatable<Angle>, ValueType

        public bool Equals(Angle other)
        {
            // Compares stored degrees directly without wrapping, so 270 and -90 are not equal.
            return Math.Abs(InDegrees - other.InDegrees) < Epsilon;
        }

        public override bool Equals(object obj)
        {
            return obj is Angle && Equals((Angle) obj);
        }

        /// <summary>
        /// Every angle hashes to 0, so values equal within Epsilon always share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
        #endregion
    }
}
