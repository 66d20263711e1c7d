/*
 * A per-arm CLLD mapping entry with a parameter version, id suffix, CAN identifier and arm name,
 * plus the fixed CAN function number 6.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class ClldConfig : IMappedConfiguration
    {
        [XmlAttribute]
        public string ParameterVersion { get; set; }

        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The mapped id suffix")]
        public AvailableID IdSuffix { get; set; }

        /// <summary>
        /// This is not written to XML, so it is null after deserialization until assigned.
        /// </summary>
        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        public string ArmIdentifier { get; set; }

        /// <summary>
        /// Only references are copied, so the copy shares IdSuffix and CanIdentifier with the
        /// source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The CAN function ID for the CLLD module.
        /// </summary>
        public static readonly int FunctionId = 6;
    }
}
