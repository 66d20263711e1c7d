/*
 * Board configuration for the CLLD module: firmware versions, a tip selection byte and two arrays
 * of per-signal offset corrections. Only these members and IdSuffix are serialized. The
 * board-interface members at the end are get-only and never assigned here, so they always read as
 * null or zero.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class ClldConfiguration : IBoardConfiguration
    {
        [Browsable(false)]
        public string MainFirmwareVersion { get; set; }
        [Browsable(false)]
        public string SupportFirmwareVersion { get; set; }
        public byte TipSelection { get; set; }
        /// <summary>
        /// Clone shares these arrays by reference, so changing an element in a copy changes the
        /// source too.
        /// </summary>
        public int[] FastSignalOffsetCorrection { get; set; }
        public int[] SlowSignalOffsetCorrection { get; set; }
        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The id suffix")]
        public AvailableID IdSuffix { get; set; }
        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        public object Clone()
        {
            // IdSuffix gets its own AvailableID, while CanIdentifier and the two correction arrays
            // stay shared with the source.
            var clone = (ClldConfiguration) MemberwiseClone();
            if (IdSuffix != null)
            {
                clone.IdSuffix = new AvailableID(IdSuffix);
            }
            return clone;
        }

        #region Not Serialized
        [XmlIgnore]
        public string FirmwareVersion { get; }
        [XmlIgnore]
        public string BootwareVersion { get; }
        [XmlIgnore]
        public uint HardwareVersion { get; }
        [XmlIgnore]
        public uint PartNumber { get; }
        [XmlIgnore]
        public List<Voltage> Voltages { get; }
        [XmlIgnore]
        public List<FunctionConfiguration> FunctionConfiguration { get; }
        #endregion
    }
}
