/*
 * Describes a module at board level: its identifiers, firmware, bootware and hardware data, an
 * emergency-stop timing, and lists of functions and voltages. The constructor creates both lists,
 * so a fresh instance serializes with empty lists rather than null. Clone rebuilds both lists
 * entry by entry, so edits to the copy's functions or voltages leave the source alone.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class ArcConfigConfiguration : IBoardConfiguration
    {
        private uint _fastStopTime;

        public ArcConfigConfiguration()
        {
            FunctionConfiguration = new List<FunctionConfiguration>();
            Voltages = new List<Voltage>();
        }

        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The mapped id suffix")]
        public AvailableID IdSuffix { get; set; }

        /// <summary>
        /// This is excluded from XML, so after loading it stays null until code assigns it.
        /// </summary>
        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        public string FirmwareVersion { get; set; }

        public string BootwareVersion { get; set; }

        public uint HardwareVersion { get; set; }

        public uint PartNumber { get; set; }

        [Browsable(false)]
        public string FastStopGroup { get; set; }

        /// <summary>
        /// The time in milli seconds in which the module, for example the pipetting channel, must stop the axis movement 
        /// in case of a E-Stop detection.
        /// </summary>
        [Browsable(false)]
        public uint FastStopTime
        {
            get
            {
                // A stored value of zero reads as 1000, and because the field is unsigned, zero is
                // the only value this check catches. For example, a stored 0 gives 1000 and a
                // stored 250 gives 250.
                if (_fastStopTime <= 0)
                {
                    // Default response time is 1000 ms
                    return 1000;
                }
                return _fastStopTime;
            }
            set
            {
                _fastStopTime = value;
            }
        }

        [Category("Module Functions")]
        [Description("The available functions for the module")]
        public List<FunctionConfiguration> FunctionConfiguration { get; set; }

        public List<Voltage> Voltages { get; set; }

        public object Clone()
        {
            var clone = (ArcConfigConfiguration)MemberwiseClone();
            // Each function and voltage is rebuilt through its constructor, so only the values
            // passed here carry over to the copy. A null list stays null in the copy, because
            // MemberwiseClone already copied the null.
            if (FunctionConfiguration != null)
            {
                clone.FunctionConfiguration = new List<FunctionConfiguration>(FunctionConfiguration.Count);
                FunctionConfiguration.ForEach(actual =>
                    clone.FunctionConfiguration.Add(
                        new FunctionConfiguration(actual.FunctionID, actual.FunctionEnabled, actual.FunctionName)));
            }
            if (Voltages != null)
            {
                clone.Voltages = new List<Voltage>(Voltages.Count);
                Voltages.ForEach(actual =>
                    clone.Voltages.Add(
                        new Voltage(actual.NominalVoltage, actual.VoltageLimitRange.Min, actual.VoltageLimitRange.Max)));
            }
            return clone;
        }
    }
}
