/*
 * Carries the blob name, container name and host name of an uploaded file; each value is set once
 * by the constructor, stored as given, and is read-only afterwards.
 */
namespace Garlario.IoTClient.Core.MessageHandler
{
    internal class FileUploadedPayload
    {
        public FileUploadedPayload(string blobName, string containerName, string hostName)
        {
            BlobName = blobName;
            ContainerName = containerName;
            HostName = hostName;
        }

        public string BlobName { get; }

        public string ContainerName { get; }

        public string HostName { get; }
    }
}
