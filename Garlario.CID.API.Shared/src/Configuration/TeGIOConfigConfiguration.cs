using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Garlario.CID.API.Shared.Configuration
{
    [Serializable]
    public class TeGIOConfigConfiguration : IBoardConfiguration
    {
        #region Constructor

        public TeGIOConfigConfiguration()
        {
            _functionConfig = new List<FunctionConfiguration>();
            _voltageList = new List<Voltage>();
        }
        #endregion  // Constructor

        #region ICloneable Member

        public object Clone()
        {
            // This copies the version fields and CanIdentifier by reference. Only IdSuffix and the
            // two lists are rebuilt below.
            TeGIOConfigConfiguration clone = (TeGIOConfigConfiguration)MemberwiseClone();
            if (IdSuffix != null)
            { clone.IdSuffix = new AvailableID((string)IdSuffix); }

            // clone the complete list of voltage's
            if (_voltageList != null)
            {
                clone._voltageList = new List<Voltage>(_voltageList.Count);
                // Each Voltage is rebuilt from its nominal value and range bounds. A Voltage with
                // a null VoltageLimitRange throws here.
                _voltageList.ForEach(actual => clone._voltageList.Add(new Voltage(actual.NominalVoltage, actual.VoltageLimitRange.Min, actual.VoltageLimitRange.Max)));
            }

            // clone the complete list of functions
            if (_functionConfig != null)
            {
                clone._functionConfig = new List<FunctionConfiguration>(_functionConfig.Count);
                // Function entries are rebuilt by constructor, so the clone is independent of this
                // list.
                _functionConfig.ForEach(actual => clone._functionConfig.Add(new FunctionConfiguration(actual.FunctionID, actual.FunctionEnabled, actual.FunctionName)));
            }

            return clone;
        }

        #endregion  // ICloneable Member

        #region IConfiguration Members

        [Browsable(false)]
        public string FirmwareVersion { get; set; }

        [Browsable(false)]
        public string BootwareVersion { get; set; }

        [Browsable(false)]
        public UInt32 HardwareVersion { get; set; }

        [Browsable(false)]
        public UInt32 PartNumber { get; set; }

        // Added a few more properties of the TeGIOConfig.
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
        #endregion  // IConfiguration Members

        #region Voltage

        /// <summary>
        /// Return a list of the possible voltage's.
        /// </summary>
        public List<Voltage> Voltages
        {
            get { return _voltageList; }
            // The caller's list is stored by reference and may be null. Clone tolerates null.
            set { _voltageList = value; }
        }
        #endregion Voltage's

        #region Function's

        /// <summary>
        /// Return a list of the supported and available functions.
        /// Unavailable functions (not enabled) are not in the list.
        /// </summary>
        [Category("Module Functions")]
        [Description("The available functions for the module")]
        public List<FunctionConfiguration> FunctionConfiguration
        {
            get { return _functionConfig; }
            set { _functionConfig = value; }
        }
        #endregion Function's

        #region Fields

        private List<FunctionConfiguration> _functionConfig;
        private List<Voltage> _voltageList;

        #endregion Fields
    }
}
