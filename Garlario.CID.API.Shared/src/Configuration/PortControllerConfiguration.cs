using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// PortDS, MagU, MambA, CO2BAS, LiHA, IPG-D, CMA Air, IPGOPRESSURE, BV*, SF*,DS40*,BVGen3*, TeSIM* config
    /// </summary>
    [Serializable]
    public class PortControllerConfiguration : IMappedConfiguration, IConfiguration
    {
        #region Constructor
        public PortControllerConfiguration()
        {
            PortConfigurations = new List<PortConfiguration>();
        }
        #endregion

        #region IBoardConfiguration Member

        #region Properties
        /// <summary>
        /// Implements the interface Clone <see cref="ICloneable" />.
        /// </summary>
        /// <returns> A clone of the object.</returns>
        public object Clone()
        {
            // The shallow copy shares IdSuffix and CanIdentifier with the original. Only the port
            // list is replaced.
            var clone = (PortControllerConfiguration)MemberwiseClone();
            // Each port is cloned, so editing a port in the clone leaves the source untouched. A
            // null PortConfigurations throws here.
            clone.PortConfigurations = PortConfigurations.Select(x => (PortConfiguration)x.Clone()).ToList();
            return clone;
        }
        #endregion

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Any Category")]
        [System.ComponentModel.Description("The mapped id suffix")]
        public AvailableID IdSuffix { get; set; }

        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        #endregion

        #region Members

        [XmlAttribute]
        public string ParameterVersion { get; set; }


        [XmlArray]
        public List<PortConfiguration> PortConfigurations { get; set; }

        #endregion Members
        #region Public Methods
        /// <summary>
        /// Helper for getPortConfiguration
        /// </summary>
        /// <param name="portId">The port id</param>
        /// <returns>A port configuartion</returns>
        public PortConfiguration GetPortConfiguration(int portId)
        {
            return PortConfigurations.Find(p => p.PortId == portId);
        }

        /// <summary>
        /// Helper class to add config configurations.
        /// </summary>
        /// <param name="portConfig">The port configuration to add</param>
        public void AddPortConfiguration(PortConfiguration portConfig)
        {
            // Port ids must be unique within a controller. This check keeps GetPortConfiguration
            // unambiguous. Entries added directly to the list or loaded from XML bypass the check.
            if (PortConfigurations.Find(p => p.PortId == portConfig.PortId) != null)
                throw new ArgumentException(string.Format("Port {0} already has a configuration!", portConfig.PortId));

            PortConfigurations.Add(portConfig);
        }

        #endregion Public Methods
    }
}
