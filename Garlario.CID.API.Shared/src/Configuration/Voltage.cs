using System;

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Voltage with min and max threshold.
    /// </summary>
    [Serializable]
    public class Voltage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Voltage"/> class.
        /// </summary>
        public Voltage()
        {
            // The range starts non-null, so the Min and Max setters can be used directly after
            // construction.
            this.VoltageLimitRange = new Range<double>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Voltage"/> class.
        /// </summary>
        /// <param name="nominalVoltage">The nominal voltage.</param>
        /// <param name="minVoltage">The mIN threshold.</param>
        /// <param name="maxVoltage">The MAX threshold.</param>
        public Voltage(double nominalVoltage, double minVoltage, double maxVoltage)
        {
            // The range must be created before Min and Max are written into it. Min is not checked
            // against Max, and the nominal voltage is not checked against the range.
            this.VoltageLimitRange = new Range<double>();
            this.NominalVoltage = nominalVoltage;
            this.VoltageLimitRange.Min = minVoltage;
            this.VoltageLimitRange.Max = maxVoltage;
        }

        /// <summary>
        /// Gets or sets the nominal voltage.
        /// </summary>
        public double NominalVoltage { get; set; }

        /// <summary>
        /// Gets or sets the threshold range.
        /// </summary>
        public Range<double> VoltageLimitRange { get; set; }
    }
}
