/*
 * Holds three doubles fixed at construction. Equality and hashing both use all three coordinates,
 * which keeps equal vectors hashing alike, and the text form is culture-independent.
 */
using System;
using System.Globalization;

namespace Garlario.MAP.Common.Units.Geometry
{
    /// <summary>
    ///     A point or vector in 3D space whose coordinates cannot change.
    /// </summary>
    public struct ImmutableVector3 : IEquatable<ImmutableVector3>
    {
        public ImmutableVector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public bool Equals(ImmutableVector3 other)
        {
            // double.Equals treats NaN as equal to NaN, unlike ==, so a vector with a NaN
            // coordinate still equals itself.
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            return obj is ImmutableVector3 other && Equals(other);
        }

        public override int GetHashCode()
        {
            // HashCode.Combine is seeded per process, so hash values differ between runs and must
            // not be stored.
            return HashCode.Combine(X, Y, Z);
        }

        public override string ToString()
        {
            // InvariantCulture keeps "." as the decimal point: (1.5, 2, 3) prints the same under a
            // culture that writes 1,5.
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
        }
    }
}
