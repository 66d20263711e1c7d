using System;
using System.ComponentModel;
using System.Xml.Serialization;


namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// DS device serial interface; Ethernet to serial converter firmware, fw bootloader extension with serial interface, Ethernet Cage O2/CO2
    /// </summary>
    [Serializable]
    public class SerialPortTunnelingConfiguration : IMappedConfiguration, IConfiguration
    {
        #region IConfiguration Members

        #region Properties

        public object Clone()
        {
            // The shallow copy already covers the serial settings. The two identifiers are then
            // rebuilt so the clone does not share them.
            var clone = (SerialPortTunnelingConfiguration)MemberwiseClone();
            // Unlike the other configurations, there is no null check here, so the string
            // conversion runs even when IdSuffix or CanIdentifier is unset.
            clone.IdSuffix = new AvailableID((string)IdSuffix);
            clone.CanIdentifier = new AvailableID((string)CanIdentifier);
            return clone;
        }

        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The mapped id suffix")]
        public AvailableID IdSuffix { get; set; }

        /// <summary>
        /// Garlario CAN subsystem ID
        /// </summary>
        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        /// <summary>
        /// Gets or sets Baudrate
        /// </summary>
        public int Baudrate { get; set; }

        public byte ByteSize { get; set; }
        public byte StopBits { get; set; }
        public byte Parity { get; set; }
        #endregion Properties

        #endregion IConfiguration Members
    }
}
