using Microsoft.Azure.Devices.Client.Transport;
using Garlario.IoTClient.Core.Contracts;

namespace Garlario.IoTClient.Core.IoTHubClient;

/// <summary>
/// IoT client module responsible for handling incoming and outgoing cloud messages.
/// </summary>
public interface IIoTHubModule : ICloudModule
{
    /// <summary>
    /// The returned SAS information is used to upload the file; CompleteFileUploadAsync must follow
    /// to finish the handshake.
    /// </summary>
    Task<FileUploadSasUriResponse> GetFileUploadInformationAsync(string nameOfFileToUpload);

    Task CompleteFileUploadAsync(FileUploadCompletionNotification notification);
}
