using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// IXmlSerializable interface is added to ITemplateDictionary interface to let Newton serializer serialize
    /// this interface. Serialization and de-serialization of this interface is important for reading and writing
    /// mapped configurations.
    /// </summary>
    public interface ITemplateDictionary : IDictionary<AvailableID, IMappedConfiguration>, IXmlSerializable, ICloneable
    {
        /// <summary>
        /// Stores a mapped configuration along with its simulated flag and the template version it
        /// was built from.
        /// </summary>
        void Add(AvailableID key, IMappedConfiguration configuration, bool isSimulated, int templateVersion);
    }
}
