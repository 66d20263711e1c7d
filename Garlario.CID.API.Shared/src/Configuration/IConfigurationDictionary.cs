/*
 * Maps AvailableID keys to configurations, serializable as XML, keeping a ConfigurationInfo per
 * entry that is set by the three-argument Add.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garlario.CID.API.Shared.Configuration
{
    public interface IConfigurationDictionary : IDictionary<AvailableID, IConfiguration>, IXmlSerializable
    {
        ConfigurationInfo GetConfigurationInfo(AvailableID configurationID);

        void Add(AvailableID key, IConfiguration value, ConfigurationInfo info);

        ICollection<ConfigurationInfo> GetConfigurationInfos();
    }
}
