/*
 * Volume as an immutable reference type holding microliters; nanoliters and milliliters are
 * derived by factors of 1000 in both directions. Each arithmetic operator delegates to a named
 * static method that checks its Volume arguments for null through PreCondition and returns a new
 * instance, and Max and Min likewise build new instances rather than returning one of their
 * inputs. Equality handles null and allows a difference of Epsilon microliters.
 */
using System;
using System.Globalization;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Common.Units
{
    public class Volume: IEquatable<Volume>
    {
        /// <summary>
        /// One instance shared by every caller; InMicroliters is get-only, so no member can change
        /// it.
        /// </summary>
        public static readonly Volume Zero = new Volume(0);
        /// <summary>
        /// Measured in microliters, so the tolerance is 0.0005 nanoliters.
        /// </summary>
        public const double Epsilon = 0.0000005;

        private Volume(double microliters)
        {
            InMicroliters = microliters;
        }

        public double InNanoliters => InMicroliters * 1000;
        public double InMicroliters { get; }
        public double InMilliliters => InMicroliters / 1000;

        public static Volume FromNanoliters(double nanoliters)
        {
            return new Volume(nanoliters / 1000);
        }

        public static Volume FromMicroliters(double microliters)
        {
            return new Volume(microliters);
        }

        public static Volume FromMilliliters(double milliliters)
        {
            // 2.5 mL is stored as 2500 µL and reads back as 2,500,000 nL.
            return new Volume(milliliters * 1000);
        }

        public static Volume operator +([NotNull] Volume augend, [NotNull] Volume addend) => Add(augend, addend);

        public static Volume Add([NotNull] Volume augend, [NotNull] Volume addend)
        {
            PreCondition.AssertNotNull(augend, nameof(augend));
            PreCondition.AssertNotNull(addend, nameof(addend));
            return FromMicroliters(augend.InMicroliters + addend.InMicroliters);
        }

        public static Volume operator -([NotNull] Volume minuend, [NotNull] Volume subtrahend) => Subtract(minuend, subtrahend);

        public static Volume Subtract([NotNull] Volume minuend, [NotNull] Volume subtrahend)
        {
            PreCondition.AssertNotNull(minuend, nameof(minuend));
            PreCondition.AssertNotNull(subtrahend, nameof(subtrahend));
            return FromMicroliters(minuend.InMicroliters - subtrahend.InMicroliters);
        }

        public static Volume operator *([NotNull] Volume multiplier, double multiplicand) => Multiply(multiplier, multiplicand);

        public static Volume Multiply([NotNull] Volume multiplier, double multiplicand)
        {
            PreCondition.AssertNotNull(multiplier, nameof(multiplier));
            return FromMicroliters(multiplier.InMicroliters * multiplicand);
        }

        public static Volume operator /([NotNull] Volume dividend, double divisor) => Divide(dividend, divisor);

        public static Volume Divide([NotNull] Volume dividend, double divisor)
        {
            PreCondition.AssertNotNull(dividend, nameof(dividend));
            // Plain double division: a divisor of 0 yields an infinite volume, or NaN when the
            // dividend is also 0.
            return FromMicroliters(dividend.InMicroliters / divisor);
        }

        public static Volume Max([NotNull] Volume first, [NotNull] Volume second)
        {
            PreCondition.AssertNotNull(first, nameof(first));
            PreCondition.AssertNotNull(second, nameof(second));

            // Builds a new Volume from the larger value, so the result equals an input but is
            // never the same reference.
            return FromMicroliters(Math.Max(first.InMicroliters, second.InMicroliters));
        }

        public static Volume Min([NotNull] Volume first, [NotNull] Volume second)
        {
            PreCondition.AssertNotNull(first, nameof(first));
            PreCondition.AssertNotNull(second, nameof(second));

            return FromMicroliters(Math.Min(first.InMicroliters, second.InMicroliters));
        }

        public static bool operator ==(Volume a, Volume b)
        {
            // Casts to object force reference comparison instead of calling this operator again;
            // both null is equal, a null left side is unequal, and a non-null left side defers to
            // Equals, which returns false for a null right side.
            if ((object) a == null && (object) b == null)
                return true;
            return (object) a != null && a.Equals(b);
        }

        public static bool operator !=(Volume a, Volume b)
        {
            return !(a == b);
        }

        #region IEquatable<Volume>, ValueType
        public bool Equals(Volume other)
        {
            if ((object) other == null)
                return false;

            // Inclusive tolerance in microliters.
            return Math.Abs(InMicroliters - other.InMicroliters) <= Epsilon;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is Volume && Equals((Volume)obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }
        #endregion

        public override string ToString()
        {
            // Two decimals in microliters, e.g. 0.25 mL prints as "250.00 ul".
            return string.Format(CultureInfo.InvariantCulture, "{0:F2} ul", InMicroliters);
        }
    }
}
