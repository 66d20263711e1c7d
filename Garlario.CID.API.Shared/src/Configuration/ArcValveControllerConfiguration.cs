namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Valve controller settings, holding one entry per channel.
    /// </summary>
    [Serializable]
    public class ArcValveControllerConfiguration : IMappedConfiguration
    {
        public ArcValveControllerConfiguration()
        {
        }

        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The mapped id suffix")]
        public AvailableID IdSuffix { get; set; }

        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        [XmlAttribute]
        public string ParameterVersion { get; set; }

        [XmlArray]
        public List<ArcChannelConfiguration> Channels { get; set; }

        /// <summary>
        /// The copy gets its own channel list, with each channel cloned as well. A null channel
        /// list stays null in the copy.
        /// </summary>
        public object Clone()
        {
            var clone = (ArcValveControllerConfiguration)MemberwiseClone();
            clone.Channels = Channels?.Select(channel => channel.Clone()).Cast<ArcChannelConfiguration>().ToList();
            return clone;
        }
    }
}
