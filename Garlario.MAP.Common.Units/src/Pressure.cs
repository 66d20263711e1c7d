/*
 * Pressure stored as one hectopascal value; each From factory converts into hectopascals and each
 * In method converts back out, using 1013.25 hPa per standard atmosphere and 760 mmHg per
 * atmosphere. Millibars equal hectopascals, so they pass through unchanged. The constructor checks
 * only for infinity and NaN, so negative values are kept.
 */
using System;
using System.Globalization;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Common.Units
{
    public struct Pressure : IEquatable<Pressure>
    {
        private readonly double _hectopascals;

        public static readonly double Epsilon = 0.0005;

        private const double StandardAtmosphere = 1013.25;
        private const double MillimeterOfMercury = 760.0;

        private Pressure(double hectopascals)
        {
            PreCondition.AssertNotInfinityOrNaN(hectopascals, nameof(hectopascals));
            _hectopascals = hectopascals;
        }

        public static Pressure FromHectopascals(double hectopascals)
        {
            return new Pressure(hectopascals);
        }

        public static Pressure FromAtmospheres(double atmospheres)
        {
            return new Pressure(atmospheres * StandardAtmosphere);
        }

        public static Pressure FromMillimeterOfMercury(double millimetersOfMercury)
        {
            // 380 mmHg is half an atmosphere: 380 * 1013.25 / 760 = 506.625 hPa.
            return new Pressure(millimetersOfMercury*StandardAtmosphere/MillimeterOfMercury);
        }

        public static Pressure FromMillibars(double millibars)
        {
            return new Pressure(millibars);
        }

        public double InHectopascals()
        {
            return _hectopascals;
        }

        public double InAtmospheres()
        {
            return _hectopascals/StandardAtmosphere;
        }

        public double InMillimeterOfMercury()
        {
            // Converts to atmospheres first, then scales: 1013.25 hPa gives 1 atm, which gives 760
            // mmHg.
            return (_hectopascals/StandardAtmosphere)*MillimeterOfMercury;
        }

        public double InMillibars()
        {
            return _hectopascals;
        }

        public static bool operator ==(Pressure a, Pressure b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Pressure a, Pressure b)
        {
            return !(a == b);
        }
        #region Equality members
        public bool Equals(Pressure other)
        {
            // Inclusive tolerance of Epsilon hPa; the other value is read through InHectopascals.
            return Math.Abs(_hectopascals - other.InHectopascals()) <= Epsilon;
        }

        public override bool Equals(object obj)
        {
            return obj is Pressure && Equals((Pressure) obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }
        #endregion

        public override string ToString()
        {
            // For 1000 hPa this gives "1000.0 hPa, 1.0 atm, 750.1 mmHg, 1000.0 mbar".
            return string.Format(CultureInfo.InvariantCulture, "{0:F1} hPa, {1:F1} atm, {2:F1} mmHg, {3:F1} mbar", InHectopascals(), InAtmospheres(), InMillimeterOfMercury(), InMillibars());
        }
    }
}
