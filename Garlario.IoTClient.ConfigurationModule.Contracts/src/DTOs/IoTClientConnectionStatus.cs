/*
 * Read-only snapshot of three connection flags, fixed at construction.
 */
namespace Garlario.IoTClient.ConfigurationModule.Contracts.DTOs
{
    public class IoTClientConnectionStatus
    {
        /// <summary>
        /// The argument order is internet, cloud, registered, which differs from the status event
        /// arguments, so match values by name when copying between the two.
        /// </summary>
        public IoTClientConnectionStatus(bool isConnectedToInternet, bool isConnectedToCloud, bool isRegistered)
        {
            IsConnectedToInternet = isConnectedToInternet;
            IsConnectedToCloud = isConnectedToCloud;
            IsRegistered = isRegistered;
        }
        
        public bool IsConnectedToInternet { get; }

        public bool IsConnectedToCloud { get; }

        public bool IsRegistered { get; }
    }
}
