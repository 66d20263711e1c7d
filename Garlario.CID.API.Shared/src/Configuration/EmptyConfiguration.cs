/*
 * A mapped configuration with no settings of its own; it carries only an id suffix and a CAN
 * identifier.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class EmptyConfiguration : IMappedConfiguration
    {
        public EmptyConfiguration()
        {
        }

        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The id suffix")]
        public AvailableID IdSuffix { get; set; }

        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        public object Clone()
        {
            // Both identifiers are copied into new AvailableID objects only when IdSuffix is set.
            // Otherwise the copy shares whatever CanIdentifier the source holds.
            var clone = (EmptyConfiguration)MemberwiseClone();
            if (IdSuffix != null)
            {
                clone.IdSuffix = new AvailableID(IdSuffix);
                clone.CanIdentifier = new AvailableID(CanIdentifier);
            }
            return clone;
        }
    }
}
