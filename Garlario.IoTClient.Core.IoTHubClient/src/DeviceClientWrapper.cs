/*
 * Wraps the Azure IoT device SDK's DeviceClient behind IDeviceClientWrapper. ConnectToCloudAsync
 * reads the connection string, optional proxy and optional operation timeout from the connection
 * settings provider, creates the client for MQTT over WebSockets, registers the caller's status
 * handler and opens the connection. Every other method works on the client stored in
 * AzureDeviceClient and first checks it for null, so ConnectToCloudAsync has to have created a
 * client before they can do anything. Connecting, disconnecting, sending, registering a receive
 * handler and completing messages log their failures instead of throwing. OpenAsync,
 * GetFileUploadSasUriAsync and CompleteFileUploadAsync let SDK exceptions reach the caller.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Client;
using Microsoft.Azure.Devices.Client.Transport;
using Microsoft.Azure.Devices.Client.Transport.Mqtt;
using Garlario.IoTClient.Common.Util;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.IoTHubClient;

/// <summary>
/// Wrapper for the Microsoft DeviceClient which is responsible for the communication with the IoTHub in the cloud.
/// </summary>
public class DeviceClientWrapper : IDeviceClientWrapper
{
    private readonly IConnectionSettingsProvider _connectionSettingsProvider;
    private readonly ILoggingChannel _loggingChannel;

    /// <summary>
    /// Assigned a new client by ConnectToCloudAsync on each call that gets past the connection
    /// string check.
    /// </summary>
    private DeviceClient? AzureDeviceClient { get; set; }

    public DeviceClientWrapper(ILoggingChannelFactory loggingChannelFactory, IConnectionSettingsProvider connectionSettingsProvider)
    {
        ArgumentNullException.ThrowIfNull(loggingChannelFactory);
        ArgumentNullException.ThrowIfNull(connectionSettingsProvider);
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(DeviceClientWrapper));
        _connectionSettingsProvider = connectionSettingsProvider;
    }

    /// <summary>
    /// Try to establish a connection to the cloud
    /// </summary>
    /// <returns>True, if a connection to the cloud could be established, otherwise false</returns>
    public async Task<bool> ConnectToCloudAsync(ConnectionStatusChangesHandler statusChangesHandler)
    {
        try
        {
            // Without a connection string no client is created, and AzureDeviceClient keeps
            // whatever value it had before.
            if (!_connectionSettingsProvider.TryGetConnectionString(out var deviceConnectionString))
            {
                _loggingChannel.Log(() => "Connection string is null, connection to cloud can´t be established.", Severity.Warning);
                return false;
            }

            // Only MQTT over WebSockets is offered to the SDK, with no fallback transport, and the
            // optional proxy below applies to these WebSocket connections.
            var mqttTransportSettings = new MqttTransportSettings(TransportType.Mqtt_WebSocket_Only);

            if (_connectionSettingsProvider.TryGetConfiguredProxy(out var proxy))
            {
                _loggingChannel.Log(() => "Load proxy settings successful", Severity.Debug);
                mqttTransportSettings.Proxy = proxy;
            }
            else
            {
                _loggingChannel.Log(() => "No proxy setting detected. Connection to cloud will be made without proxy settings.", Severity.Debug);
            }

            AzureDeviceClient = DeviceClient.CreateFromConnectionString(deviceConnectionString, new ITransportSettings[] { mqttTransportSettings });
            // Registered before OpenAsync so that the caller's handler also receives the status
            // changes raised while the connection opens.
            AzureDeviceClient.SetConnectionStatusChangesHandler(statusChangesHandler);

            // Set cloud operation timeout from config
            if (_connectionSettingsProvider.TryGetCloudOperationTimeoutInMs(out var cloudOperationTimeout))
            {
                _loggingChannel.Log(() => $"Cloud operation timeout set to {cloudOperationTimeout} ms.", Severity.Debug);
                // The configured value is in milliseconds. Without it, the SDK's default operation
                // timeout stays in effect.
                AzureDeviceClient.OperationTimeoutInMilliseconds = cloudOperationTimeout;
            }
            else
            {
                _loggingChannel.Log(() => "No configuration for CloudOperationTimeout found.", Severity.Debug);
            }

            try
            {
                await AzureDeviceClient.OpenAsync();
            }
            catch (Microsoft.Azure.Devices.Client.Exceptions.IotHubCommunicationException e)
            {
                // The host lookup failure is expected as the inner exception of the inner
                // exception. Either level may be missing, which is why the access is
                // null-conditional.
                var socketException = e.InnerException?.InnerException;
                // Other communication failures are rethrown and reported by the outer handler as a
                // failed connection.
                if (socketException != null && socketException.Message.StartsWith("No such host is known.", StringComparison.InvariantCulture))
                {
                    // An unknown host is reported as a proxy problem and returns false directly,
                    // without going through the outer catch.
                    _loggingChannel.Log(() => "Configured proxy settings are invalid! Connection attempt to cloud failed!", Severity.Error);
                    return false;
                }

                throw;
            }

            _loggingChannel.Log(() => "Connection to cloud established.");

            return true;
        }
        catch (Exception e)
        {
            // Any other failure, including the one rethrown above, is logged and turned into
            // false. AzureDeviceClient still refers to the client created in this call.
            _loggingChannel.LogException(() => "Error while connect to cloud.", e);
        }

        return false;
    }

    /// <summary>
    /// Try to close the connection to the cloud
    /// </summary>
    /// <returns>True, if connection to the cloud could be closed, otherwise false</returns>
    public async Task<bool> DisconnectFromCloudAsync()
    {
        try
        {
            if (AzureDeviceClient != null)
            {
                // The handler is removed first so that the status change caused by closing is not
                // reported to the caller.
                AzureDeviceClient.SetConnectionStatusChangesHandler(null);
                await AzureDeviceClient.CloseAsync();
                await AzureDeviceClient.DisposeAsync();
                _loggingChannel.Log(() => "Disconnected from cloud successfully.");
                return true;
            }

            // With no client there is nothing to close, so the method reports false.
            _loggingChannel.Log(() => "Disconnected from cloud failed, DeviceClient is null", Severity.Debug);
        }
        catch (Exception e)
        {
            _loggingChannel.LogException(() => "Error while disconnecting from cloud.", e);
        }

        return false;
    }

    /// <summary>
    /// Send an event asynchronously to the cloud
    /// </summary>
    /// <param name="message">Cloud to device message</param>
    /// <returns>True, if event could be send successfully, otherwise false</returns>
    public async Task<bool> SendEventAsync(Message message)
    {
        try
        {
            if (AzureDeviceClient != null)
            {
                // Any exception from the send is logged and becomes false, so callers must check
                // the result to know whether the message was sent.
                await AzureDeviceClient.SendEventAsync(message);
                _loggingChannel.Log(() => "D2C message send successfully.", Severity.Debug);
                return true;
            }

            _loggingChannel.Log(() => "Send of D2C message failed, DeviceClient is null");
        }
        catch (Exception e)
        {
            _loggingChannel.LogException(() => "Error during sending D2C message.", e);
        }

        return false;
    }

    /// <summary>
    /// Registers the callback for cloud-to-device messages and passes the client itself as the user
    /// context, so the callback gets the DeviceClient as its second argument. A missing client or a
    /// failed registration is logged and returns false.
    /// </summary>
    public async Task<bool> SetReceiveMessageHandlerAsync(ReceiveMessageCallback receiveMessageCallback)
    {
        if (AzureDeviceClient == null)
        {
            _loggingChannel.Log(() => "ReceiveMessageHandler can not be set, DeviceClient is null", Severity.Debug);
            return false;
        }

        try
        {
            await AzureDeviceClient.SetReceiveMessageHandlerAsync(receiveMessageCallback, AzureDeviceClient);
            _loggingChannel.Log(() => "Set ReceiveMessageHandler successfully");
            return true;
        }
        catch (Exception exception)
        {
            _loggingChannel.LogException(() => "Error in SetReceiveMessageHandlerAsync", exception);
            return false;
        }
    }

    /// <summary>
    /// Completes a received cloud-to-device message so the hub does not deliver it again. A missing
    /// client or a failure is only logged, never thrown.
    /// </summary>
    public async Task CompleteAsync(Message message)
    {
        if (AzureDeviceClient != null)
        {
            // The returned task is awaited, so the try also catches a failed completion.
            try
            {
                // Awaited, so the success log is only written after the completion succeeded.
                await AzureDeviceClient.CompleteAsync(message);
                _loggingChannel.Log(() => "Successfully called CompleteAsync for C2D message", Severity.Debug);
            }
            catch (Exception exception)
            {
                _loggingChannel.LogException(() => "Error in CompleteAsync.", exception);
            }
        }
        else
        {
            _loggingChannel.Log(() => "CompleteAsync not possible, DeviceClient is null.");
        }
    }

    /// <summary>
    /// Reopens the existing client without creating a new one, and lets its exceptions reach the
    /// caller. With no client, it returns an already completed task.
    /// </summary>
    public Task OpenAsync()
    {
        return AzureDeviceClient != null ? AzureDeviceClient.OpenAsync() : Task.CompletedTask;
    }

    /// <summary>
    /// Asks the hub for a SAS URI to upload a blob under the name given in request. With no client,
    /// the returned task faults with a plain Exception rather than returning null.
    /// </summary>
    public async Task<FileUploadSasUriResponse?> GetFileUploadSasUriAsync(string request)
    {
        var fileUploadSasUriRequest = new FileUploadSasUriRequest { BlobName = request };
        return AzureDeviceClient != null
            ? await AzureDeviceClient.GetFileUploadSasUriAsync(fileUploadSasUriRequest)
            : await Task.FromException<FileUploadSasUriResponse>(new Exception());
    }

    /// <summary>
    /// Reports the outcome of a file upload to the hub. With no client it does nothing, and SDK
    /// exceptions propagate to the caller.
    /// </summary>
    public async Task CompleteFileUploadAsync(FileUploadCompletionNotification notification)
    {
        if (AzureDeviceClient != null)
        {
            await AzureDeviceClient.CompleteFileUploadAsync(notification);
        }
    }
}
