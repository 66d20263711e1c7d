/*
 * One signature name/value pair, serialized as XML attributes.
 */
using System.Xml.Serialization;

namespace Garlario.MAP.Services.Logging.Service.Signing
{
    public class SignItem
    {
        [XmlAttribute]
        public string key;

        [XmlAttribute]
        public string value;
    }
}
