/*
 * Reads an EthernetConfiguration from the XML file EthernetConfiguration.config, found beside the
 * assembly that holds this serializer.
 */
namespace Garlario.CID.Base.Communication.Port.Ethernet.Configuration
{
    using System.IO;
    using System.Reflection;
    using System.Xml.Serialization;

    /// <summary>
    /// Class to serialize or deserialize an <see cref="EthernetConfiguration"/> object.
    /// </summary>
    internal static class EthernetConfigurationSerializer
    {
        public static EthernetConfiguration Deserialize()
        {
            var xmlSerializer = new XmlSerializer(typeof(EthernetConfiguration));
            using (var reader = new StreamReader(
                Path.Combine(
                    Path.GetDirectoryName(Assembly.GetAssembly(
                        typeof(EthernetConfigurationSerializer))
                        .Location ?? ""),
                    $"{nameof(EthernetConfiguration)}.config")))
            {
                // Port values are checked by their setters during deserialization, and the address
                // is read from IpAddressString because IpAddress is not serialized; the resulting
                // instance has no logging channel.
                return (EthernetConfiguration)xmlSerializer.Deserialize(reader);
            }
        }
    }
}
