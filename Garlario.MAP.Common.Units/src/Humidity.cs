/*
 * Relative humidity in percent, checked at construction and clamped into 0 to 100. Equality allows
 * a difference of Epsilon percentage points.
 */
using System;
using System.Globalization;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Common.Units
{
    public readonly struct Humidity : IEquatable<Humidity>
    {
        public static double Epsilon => 0.05;

        private Humidity(double humidityInPercents)
        {
            PreCondition.AssertNotInfinityOrNaN(humidityInPercents, nameof(humidityInPercents));
            // The allowed range reaches Epsilon past each bound, and values in that margin are
            // clamped below, e.g. -0.03 becomes 0 and 100.04 becomes 100.
            PreCondition.AssertInRange(-Epsilon, 100.0 + Epsilon, humidityInPercents, nameof(humidityInPercents));

            if (humidityInPercents < 0.0)
            {
                InPercents = 0.0;
            }
            else
            {
                InPercents = humidityInPercents > 100.0 ? 100.0 : humidityInPercents;
            }
        }

        public double InPercents { get; }

        public static bool operator ==(Humidity a, Humidity b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Humidity a, Humidity b)
        {
            return !(a == b);
        }

        public static Humidity FromPercents(double humidityInPercents)
        {
            return new Humidity(humidityInPercents);
        }

        public override string ToString()
        {
            // One decimal in invariant culture: 45.67 prints as "45.7%".
            return InPercents.ToString("F1", CultureInfo.InvariantCulture) + "%";
        }

        #region IEquatable<Humidity>, ValueType

        public bool Equals(Humidity other)
        {
            // Strict tolerance: 40.00 and 40.03 are equal, 40.0 and 40.1 are not.
            return Math.Abs(InPercents - other.InPercents) < Epsilon;
        }

        public override bool Equals(object obj)
        {
            return obj is Humidity && Equals((Humidity) obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }
        #endregion
    }
}
