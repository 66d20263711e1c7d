using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;


namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// TeControl
    /// </summary>
    [Serializable]
    public class TeControlConfigConfiguration : IMappedConfiguration, IConfiguration
    {
        #region Constructors
        public TeControlConfigConfiguration()
        {
            functionConfig = new List<FunctionConfiguration>();
            voltageList = new List<Voltage>();
        }
        #endregion Constructors

        #region IConfiguration Members
        #region Properties

        public object Clone()
        {
            // The remaining fields are copied directly: version strings, numbers and flags.
            var clone = (TeControlConfigConfiguration)MemberwiseClone();
            if (IdSuffix != null)
            { clone.IdSuffix = new AvailableID((string)IdSuffix); }

            // clone the complete list of voltage's
            if (voltageList != null)
            {
                clone.voltageList = new List<Voltage>(voltageList.Count);
                // A new Voltage is built from its nominal value and limits, so the clone does not
                // share Voltage objects with the original. Each Range must be non-null.
                voltageList.ForEach(actual => clone.voltageList.Add(new Voltage(actual.NominalVoltage, actual.VoltageLimitRange.Min, actual.VoltageLimitRange.Max)));
            }

            // clone the complete list of functions
            if (functionConfig != null)
            {
                clone.functionConfig = new List<FunctionConfiguration>(functionConfig.Count);
                // Only id, enabled flag and name are copied into the new FunctionConfiguration.
                functionConfig.ForEach(actual => clone.functionConfig.Add(new FunctionConfiguration(actual.FunctionID, actual.FunctionEnabled, actual.FunctionName)));
            }

            return clone;
        }

        /// <summary>
        /// Returns and sets the firmware version.
        /// </summary>
        [Browsable(false)]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Returns and sets the bootware version.
        /// </summary>
        [Browsable(false)]
        public string BootwareVersion { get; set; }

        /// <summary>
        /// Returns and sets the Hardware Version.
        /// </summary>
        [Browsable(false)]
        public UInt32 HardwareVersion { get; set; }

        /// <summary>
        /// Returns and sets the part number.
        /// </summary>
        [Browsable(false)]
        public UInt32 PartNumber { get; set; }

        // Added a few more properties of the MCC and configuration of TeControls.
        // Those can be set within Command.xml at present.
        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The id suffix")]
        public AvailableID IdSuffix { get; set; }

        /// <summary>
        /// Garlario CAN subsystem ID
        /// </summary>
        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        public bool EnableDiagnosticLogging { get; set; }
        public bool EnableLegacyCan { get; set; }
        public bool EnablePowerlineCOM1 { get; set; }
        public bool EnablePowerlineCOM2 { get; set; }

        public bool HasInteriorLight { get; set; }

        #endregion Properties

        #region Voltage's
        /// <summary>
        /// Return a list of the possible voltage's.
        /// </summary>
        [Category("TeControl Voltage Limits")]
        [Description("The voltage limits for the TeControl")]
        public List<Voltage> Voltages
        {
            get { return voltageList; }
            // The setter stores the caller's list itself, not a copy, so later changes by the
            // caller show up here. Null is accepted, and Clone skips a null list.
            set { voltageList = value; }
        }
        #endregion Voltage's

        #region Function's
        /// <summary>
        /// Return a list of the supported and available functions.
        /// Unavailable functions (not enabled) are not in the list.
        /// </summary>
        [Category("TeControl Functions")]
        [Description("The available functions for the TeControl")]
        public List<FunctionConfiguration> FunctionConfiguration
        {
            get { return functionConfig; }
            // The caller's list is stored by reference, just as with Voltages.
            set { functionConfig = value; }
        }
        #endregion Function's

        #endregion IConfiguration Members
        #region Fields
        private List<FunctionConfiguration> functionConfig;
        private List<Voltage> voltageList;
        #endregion Fields
    }
}
