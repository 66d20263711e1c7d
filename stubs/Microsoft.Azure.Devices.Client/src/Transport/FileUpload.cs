// Stand-in for the IoT hub device SDK (Microsoft.Azure.Devices.Client): the file-upload handshake types
// and the MQTT transport settings.
namespace Microsoft.Azure.Devices.Client.Transport
{
    public class FileUploadSasUriRequest
    {
        public string BlobName { get; set; } = null!;
    }

    public class FileUploadSasUriResponse
    {
        public string CorrelationId { get; set; } = null!;

        public string HostName { get; set; } = null!;

        public string ContainerName { get; set; } = null!;

        public string BlobName { get; set; } = null!;

        public string SasToken { get; set; } = null!;

        /// <summary>The stand-in hub's blob folder; when set, the blob address is a file: address inside it.</summary>
        internal string? BlobFolder { get; set; }

        public Uri GetBlobUri() => BlobFolder != null
            ? new Uri(Path.Combine(BlobFolder, ContainerName, BlobName))
            : new Uri($"https://{HostName}/{ContainerName}/{Uri.EscapeDataString(BlobName)}{SasToken}");
    }

    public class FileUploadCompletionNotification
    {
        public string CorrelationId { get; set; } = null!;

        public bool IsSuccess { get; set; }

        public int StatusCode { get; set; }

        public string? StatusDescription { get; set; }
    }
}

namespace Microsoft.Azure.Devices.Client.Transport.Mqtt
{
    using System.Net;

    public class MqttTransportSettings : ITransportSettings
    {
        public MqttTransportSettings(TransportType transportType)
        {
        }

        public IWebProxy? Proxy { get; set; }
    }
}
