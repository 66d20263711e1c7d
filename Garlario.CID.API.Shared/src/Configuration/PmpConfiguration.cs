/*
 * Board configuration for the PMP module: its identifiers, firmware and bootware versions, and a
 * tip selection byte. Hardware version, part number, voltages and functions are left out of the
 * XML, and the two lists start empty.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    public class PmpConfiguration : IBoardConfiguration
    {
        public PmpConfiguration()
        {
        }

        [Browsable(false)]
        public AvailableID IdSuffix { get; set; }

        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        [Browsable(false)]
        public string FirmwareVersion { get; set; }

        [Browsable(false)]
        public string BootwareVersion { get; set; }

        [XmlIgnore]
        public uint HardwareVersion { get; set; }

        [XmlIgnore]
        public uint PartNumber { get; set; }

        [Browsable(false)]
        public byte TipSelection { get; set; }

        /// <summary>
        /// The list is get-only and created at construction, so it is never null. MemberwiseClone
        /// makes a copy share this same list with the source.
        /// </summary>
        [XmlIgnore]
        public List<Voltage> Voltages { get; } = new List<Voltage>();

        [XmlIgnore]
        public List<FunctionConfiguration> FunctionConfiguration { get; } = new List<FunctionConfiguration>();

        public object Clone()
        {
            var clone = (PmpConfiguration)MemberwiseClone();
            // Only IdSuffix gets its own AvailableID; CanIdentifier and both lists stay shared
            // with the source.
            if (IdSuffix != null)
            {
                clone.IdSuffix = new AvailableID(IdSuffix);
            }
            return clone;
        }
    }
}
