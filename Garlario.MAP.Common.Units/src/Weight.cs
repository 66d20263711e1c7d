/*
 * Weight as an immutable reference type storing milligrams, with grams derived by dividing by
 * 1000. Implicit conversions let a Weight be used directly as a double or float in milligrams.
 * Equality is defined once in the == operator, which both Equals overloads route through, with a
 * tolerance of Epsilon milligrams.
 */
using System;
using System.Globalization;

namespace Garlario.MAP.Common.Units
{
    public class Weight : IEquatable<Weight>
    {
        public const double Epsilon = 0.0005;
        public double InMilligrams { get; }
        public double InGrams => InMilligrams / 1000;

        private Weight(double milligram)
        {
            InMilligrams = milligram;
        }

        public static Weight FromMilligrams(double mg)
        {
            return new Weight(mg);
        }

        public static Weight FromGrams(double g)
        {
            // 1.5 g is stored as 1500 mg.
            return new Weight(g*1000);
        }

        public static Weight operator +(Weight a, Weight b)
        {
            return FromMilligrams(a.InMilligrams + b.InMilligrams);
        }

        public static Weight operator -(Weight minuend, Weight subtrahend)
        {
            return FromMilligrams(minuend.InMilligrams - subtrahend.InMilligrams);
        }

        public static implicit operator double(Weight value)
        {
            return value.InMilligrams;
        }

        public static implicit operator float(Weight value)
        {
            return Convert.ToSingle(value.InMilligrams);
        }

        public static bool operator ==(Weight a, Weight b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            // The difference is a new Weight whose implicit float conversion gives milligrams,
            // compared inclusively against Epsilon; the reference checks above treat two nulls as
            // equal and one null as unequal.
            return Math.Abs((float)(a - b))  <= Epsilon;
        }

        public static bool operator !=(Weight a, Weight b)
        {
            return !(a == b);
        }
        #region IEquatable<Weight>, ValueType
        public bool Equals(Weight other)
        {
            // Goes through ==, so a null argument yields false without being dereferenced.
            return this == other;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is Weight && Equals((Weight)obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }
        #endregion

        public override string ToString()
        {
            // Two decimals in milligrams, e.g. 1500 mg prints as "1500.00 mg".
            return string.Format(CultureInfo.InvariantCulture, "{0:F2} mg", InMilligrams);
        }
    }
}
