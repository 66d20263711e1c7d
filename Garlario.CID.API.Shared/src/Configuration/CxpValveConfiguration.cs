/*
 * Holds a valve's positions for its tip, system and bypass ports, together with its id suffix and
 * CAN identifier.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class CxpValveConfiguration : ICxpValveConfiguration
    {
        public CxpValveConfiguration()
        { }

        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The id suffix")]
        public AvailableID IdSuffix { get; set; }

        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        public int TipPosition { get; set; }

        public int SystemPosition { get; set; }

        public int BypassPosition { get; set; }

        /// <summary>
        /// IdSuffix is copied into a new AvailableID when present. CanIdentifier stays shared with
        /// the source, and the integer positions are copied by value.
        /// </summary>
        public object Clone()
        {
            var clone = (CxpValveConfiguration)MemberwiseClone();
            if (IdSuffix != null)
            {
                clone.IdSuffix = new AvailableID(IdSuffix);
            }
            return clone;
        }
    }
}
