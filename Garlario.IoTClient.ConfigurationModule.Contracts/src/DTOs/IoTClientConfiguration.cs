/*
 * Immutable data objects that describe the client configuration. One root object groups the
 * instrument, network and registration settings. Each object takes its values through the
 * constructor and exposes them through get-only properties, with no validation or defaults, so
 * null or empty values pass through unchanged.
 */
namespace Garlario.IoTClient.ConfigurationModule.Contracts.DTOs
{
    public class InstrumentSettings
    {
        public InstrumentSettings(string alias)
        {
            Alias = alias;
        }

        public string Alias { get; }
    }

    public class IoTClientConfiguration
    {
        /// <summary>
        /// Stores the three references exactly as given, so a null argument produces a null
        /// property.
        /// </summary>
        public IoTClientConfiguration(InstrumentSettings instrumentSettings, NetworkSettings networkSettings, RegistrationDataSettings registrationDataSettings)
        {
            InstrumentSettings = instrumentSettings;
            NetworkSettings = networkSettings;
            RegistrationDataSettings = registrationDataSettings;
        }

        public InstrumentSettings InstrumentSettings { get; }

        public NetworkSettings NetworkSettings { get; }

        public RegistrationDataSettings RegistrationDataSettings { get; }
    }

    public class NetworkSettings
    {
        /// <summary>
        /// The port is kept as text and not parsed, so any string is accepted here, including a
        /// non-numeric one.
        /// </summary>
        public NetworkSettings(string proxyHost, string proxyPort, string proxyUsername, string proxyPassword, string customCertificatePath)
        {
            ProxyHost = proxyHost;
            ProxyPort = proxyPort;
            ProxyUsername = proxyUsername;
            ProxyPassword = proxyPassword;            
            CustomCertificatePath = customCertificatePath;
        }

        public string ProxyHost { get; }

        public string ProxyPort { get; }

        public string ProxyUsername { get; }

        public string ProxyPassword { get; }

        public string CustomCertificatePath { get; }
    }

    public class RegistrationDataSettings
    {
        /// <summary>
        /// Size is an int and cannot be null, unlike the two strings beside it.
        /// </summary>
        public RegistrationDataSettings(string platform, string serialNumber, int size)
        {
            Platform = platform;
            SerialNumber = serialNumber;
            Size = size;
        }

        public string Platform { get; }
        
        public string SerialNumber { get; }

        public int Size { get; }
    }
}
