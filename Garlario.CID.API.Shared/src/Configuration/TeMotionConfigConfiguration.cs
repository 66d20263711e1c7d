using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Representation of the configuration of a module.
    /// </summary>
    [Serializable]
    public class TeMotionConfigConfiguration : IBoardConfiguration, ICloneable
    {
        private List<FunctionConfiguration> _functionConfig;
        private List<Voltage> _voltageList;
        private ADConfiguration _adcConfiguration;
        private uint _fastStopTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="TeMotionConfigConfiguration"/> class.
        /// </summary>
        public TeMotionConfigConfiguration()
        {
            _functionConfig = new List<FunctionConfiguration>();
            _voltageList = new List<Voltage>();
            _adcConfiguration = new ADConfiguration();
            // 1000 ms is both the initial value and the fallback the getter uses when the value is
            // 0.
            _fastStopTime = 1000;
        }

        /// <summary>
        /// Makes a deep copy of this instance.
        /// </summary>
        /// <returns>A new independent copy of this instance.</returns>
        public object Clone()
        {
            // MemberwiseClone shares every reference. The blocks below rebuild IdSuffix, the
            // voltages, the functions and the ADC configuration. Strings are immutable, so sharing
            // them is harmless. CanIdentifier stays the same object in both instances.
            TeMotionConfigConfiguration clone = (TeMotionConfigConfiguration)this.MemberwiseClone();

            if (this.IdSuffix != null)
            {
                // Rebuilt through AvailableID's string conversion, so the copy carries only what
                // that conversion preserves.
                clone.IdSuffix = new AvailableID((string)this.IdSuffix);
            }

            if (_voltageList != null)
            {
                clone._voltageList = new List<Voltage>(_voltageList.Count);
                _voltageList.ForEach(actual =>
                {
                    // Each Voltage is rebuilt from its three numbers, giving the clone its own
                    // range object. A null VoltageLimitRange in the source throws
                    // NullReferenceException here.
                    clone._voltageList.Add(new Voltage(actual.NominalVoltage, actual.VoltageLimitRange.Min, actual.VoltageLimitRange.Max));
                });
            }

            if (_functionConfig != null)
            {
                clone._functionConfig = new List<FunctionConfiguration>(_functionConfig.Count);
                _functionConfig.ForEach(actual =>
                {
                    // Rebuilt with the three-argument constructor so that a null FunctionName is
                    // kept as null instead of being replaced by the "Name" placeholder.
                    clone._functionConfig.Add(new FunctionConfiguration(actual.FunctionID, actual.FunctionEnabled, actual.FunctionName));
                });
            }

            if (_adcConfiguration != null)
            {
                // Assigned through the property, which writes _adcConfiguration. How deep the copy
                // goes depends on ADConfiguration.Clone.
                clone.ADCConfiguration = (ADConfiguration)_adcConfiguration.Clone();
            }

            return clone;
        }

        /// <summary>
        /// Gets or sets the firmware version string.
        /// </summary>
        [Browsable(false)]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the bootware version string.
        /// </summary>
        [Browsable(false)]
        public string BootwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the hardware version.
        /// </summary>
        [Browsable(false)]
        public uint HardwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the part number.
        /// </summary>
        [Browsable(false)]
        public uint PartNumber { get; set; }

        /// <summary>
        /// Gets or sets TeMotionBoard FastStop group.
        /// </summary>
        [Browsable(false)]
        public string FastStopGroup { get; set; } = null;

        /// <summary>
        /// Gets or sets the time of the position deviation sampling in milliseconds.
        /// </summary>
        [Browsable(false)]
        public uint FastStopTime
        {
            get
            {
                // A stored 0 reads back as 1000. Setting 0 therefore cannot disable the sampling
                // time, while the field itself still holds 0 and Clone copies that 0.
                return _fastStopTime > 0 ? _fastStopTime : 1000;
            }

            set
            {
                _fastStopTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the ids suffix.
        /// </summary>
        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The mapped id suffix")]
        public AvailableID IdSuffix { get; set; }

        /// <summary>
        /// Gets or sets the CAN identifier currently mapped to that instance.
        /// </summary>
        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the configuration of the ADC.
        /// </summary>
        public ADConfiguration ADCConfiguration
        {
            get
            {
                return _adcConfiguration;
            }

            set
            {
                _adcConfiguration = value;
            }
        }

        /// <summary>
        /// Gets or sets the Voltages.
        /// </summary>
        public List<Voltage> Voltages
        {
            get
            {
                return _voltageList;
            }

            set
            {
                _voltageList = value;
            }
        }

        /// <summary>
        /// Gets or sets the temp value for overheating.
        /// </summary>
        [Category("Temperature Limit")]
        [Description("The temperature limit")]
        public int MaxTemperature { get; set; }

        /// <summary>
        /// Gets or sets the configuration of the functions.
        /// </summary>
        [Category("Module Functions")]
        [Description("The available functions for the module")]
        public List<FunctionConfiguration> FunctionConfiguration
        {
            get
            {
                return _functionConfig;
            }

            set
            {
                _functionConfig = value;
            }
        }
    }
}
