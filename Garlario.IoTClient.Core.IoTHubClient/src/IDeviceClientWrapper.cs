using Microsoft.Azure.Devices.Client;
using Microsoft.Azure.Devices.Client.Transport;

// ReSharper disable once CheckNamespace
namespace Garlario.IoTClient.Core.IoTHubClient;

/// <summary>
/// Abstraction layer over the <see cref="DeviceClient"/> of IoT Hub.
/// </summary>
public interface IDeviceClientWrapper
{
    /// <summary>
    /// The handler receives every connection status change reported for the lifetime of the
    /// connection.
    /// </summary>
    Task<bool> ConnectToCloudAsync(ConnectionStatusChangesHandler statusChangesHandler);
    Task<bool> DisconnectFromCloudAsync();
    Task<bool> SendEventAsync(Message message);
    Task OpenAsync();
    /// <summary>
    /// Returns false instead of throwing when the handler cannot be registered.
    /// </summary>
    Task<bool> SetReceiveMessageHandlerAsync(ReceiveMessageCallback receiveMessageCallback);
    /// <summary>
    /// Acknowledges a received cloud-to-device message so the hub does not deliver it again.
    /// </summary>
    Task CompleteAsync(Message message);

    Task<FileUploadSasUriResponse> GetFileUploadSasUriAsync(string request);
    Task CompleteFileUploadAsync(FileUploadCompletionNotification notification);
}
