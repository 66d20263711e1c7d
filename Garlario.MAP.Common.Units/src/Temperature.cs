/*
 * Absolute temperature stored once in kelvin; Celsius and Fahrenheit are converted on the way in
 * and out through the absolute-zero offset of -273.15 and the 5/9 scale with a 32 degree offset.
 * The constructor checks for finite input and a lower bound of -Epsilon kelvin, then clamps to
 * zero. Equality allows a difference of Epsilon, while CompareTo orders raw kelvin.
 */
using System;
using System.Globalization;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Common.Units
{
    public struct Temperature : IEquatable<Temperature>, IComparable<Temperature>
    {
        private const double FahrenheitToKelvinFactor = 5.0/9.0;
        private const double KelvinToFahrenheitFactor = 1.0/FahrenheitToKelvinFactor;
        private const double FahrenheitToCelsiusOffset = 32.0;
        private const double AbsoluteZeroInCelsius = -273.15;
        private readonly double _kelvin;
        public const double Epsilon = 0.005;

        private Temperature(double kelvin)
        {
            PreCondition.AssertNotInfinityOrNaN(kelvin, nameof(kelvin));
            PreCondition.AssertGreaterThan(-Epsilon, kelvin, nameof(kelvin));
            // Values just below zero are stored as zero, e.g. -0.003 K becomes 0.
            _kelvin = Math.Max(kelvin, 0);
        }

        public static Temperature FromKelvin(double kelvin)
        {
            return new Temperature(kelvin);
        }

        public static Temperature FromCelsius(double celsius)
        {
            // Subtracting the negative offset adds 273.15: 25 °C becomes 298.15 K.
            return new Temperature(celsius - AbsoluteZeroInCelsius);
        }

        public static Temperature FromFahrenheit(double fahrenheit)
        {
            // For 212 °F: (212 - 32) * 5/9 = 100, plus 273.15 gives 373.15 K.
            return new Temperature((fahrenheit - FahrenheitToCelsiusOffset)*FahrenheitToKelvinFactor - AbsoluteZeroInCelsius);
        }

        public double InCelsius()
        {
            return _kelvin + AbsoluteZeroInCelsius;
        }

        public double InFahrenheit()
        {
            return (_kelvin + AbsoluteZeroInCelsius)*KelvinToFahrenheitFactor + FahrenheitToCelsiusOffset;
        }

        public double InKelvin()
        {
            return _kelvin;
        }

        public static bool operator ==(Temperature a, Temperature b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Temperature a, Temperature b)
        {
            return !(a == b);
        }

        public bool Equals(Temperature other)
        {
            // Inclusive: differences up to 0.005 K count as equal.
            return Math.Abs(_kelvin - other.InKelvin())<=Epsilon;
        }

        public override bool Equals(object obj)
        {
            return obj is Temperature && Equals((Temperature) obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public int CompareTo(Temperature other)
        {
            // No tolerance here, so two values that are equal under == can still compare as
            // unequal; ordering and equality can disagree by up to Epsilon.
            return _kelvin.CompareTo(other._kelvin);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:F2} K, {1:F2} °C, {2:F2} °F", InKelvin(), InCelsius(), InFahrenheit());
        }
    }
}
