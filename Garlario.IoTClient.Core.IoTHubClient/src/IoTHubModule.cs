/*
 * Connects the device's message bus to IoT Hub through IDeviceClientWrapper. Bus topics start a
 * connect or reconnect, connection status changes are published back on the bus, and each
 * cloud-to-device message is decoded and published under the topic named in its own MessageType.
 * Outgoing ReportingMessage batches are gzip-compressed per payload, wrapped in one CloudMessage,
 * serialized to UTF-8 JSON and checked against a size limit taken from configuration. A batch that
 * fits is sent as one event. A batch that is too large is halved, and each half goes back through
 * SendMessageAsync, so splitting recurses until the parts fit or single messages remain.
 */
using System.IO.Compression;
using Microsoft.Azure.Devices.Client;
using Microsoft.Azure.Devices.Client.Transport;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Text;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Core.Contracts;
using Garlario.IoTClient.Core.Contracts.Cloud;
using Garlario.IoTClient.Core.Domain;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using ReportResult = Garlario.IoTClient.Core.Contracts.ReportResult;
using ReportingStatus = Garlario.IoTClient.Core.Contracts.ReportingStatus;

namespace Garlario.IoTClient.Core.IoTHubClient;

/// <summary>
/// The central module to process all relevant cloud operations plus bus messages.
/// </summary>
public class IoTHubModule : IIoTHubModule
{
    #region members

    /// <summary>
    /// Used both to publish connection status and incoming payloads and to subscribe to the connect
    /// and reconnect topics in the constructor.
    /// </summary>
    private readonly IMessageBus _messageBus;
    private readonly ILoggingChannel _loggingChannel;
    /// <summary>
    /// Queried on every send for InstrumentId and the maximum message size; neither value is cached
    /// at construction.
    /// </summary>
    private readonly IConfiguration _applicationConfiguration;
    private readonly IDeviceClientWrapper _deviceClientWrapper;

    /// <summary>
    /// Serves both as the fallback when the configured size is missing and as the upper bound for
    /// configured values, so a configured 300 is replaced by 255.
    /// </summary>
    private const int DefaultMaxCloudMessageSizeInKb = 255;
    private const int SizeOfKbInBytes = 1024;

    #endregion
    #region initialization

    /// <summary>
    /// Central constructor to set up the module for the IoT Hub service.
    /// </summary>
    /// <param name="loggingChannelFactory">Central logging (channel) factory.</param>
    /// <param name="deviceClientWrapper">Central IoT device client wrapper.</param>
    /// <param name="messageBus">Central message bus reference.</param>
    /// <param name="applicationConfiguration">Application configuration.</param>
    public IoTHubModule
    (
        ILoggingChannelFactory loggingChannelFactory,
        IDeviceClientWrapper deviceClientWrapper,
        IMessageBus messageBus,
        IConfiguration applicationConfiguration
    )
    {
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(IoTHubModule));
        _deviceClientWrapper = deviceClientWrapper;
        _messageBus = messageBus;
        _applicationConfiguration = applicationConfiguration;

        // Subscribing here lets the connect handlers fire as soon as the instance exists. Nothing
        // connects until one of those topics is published or ConnectToCloudAsync is called
        // directly.
        SubscribeMessageBusTopics();
    }

    #endregion
    #region public methods

    /// <inheritdoc />
    public async Task<bool> ConnectToCloudAsync()
    {
        // StatusChangesHandler is handed to the wrapper so that connection status changes come
        // back here to be published on the bus.
        var connectionStatus = await _deviceClientWrapper.ConnectToCloudAsync(StatusChangesHandler);

        if (connectionStatus)
        {
            // The receive handler is registered only after a successful connect. A failure in
            // either step makes this method return false.
            connectionStatus = await _deviceClientWrapper.SetReceiveMessageHandlerAsync(ReceiveMessageCallbackAsync);
        }

        return connectionStatus;
    }

    /// <inheritdoc />
    public async Task<bool> DisconnectFromCloudAsync()
    {
        return await _deviceClientWrapper.DisconnectFromCloudAsync();
    }

    /// <inheritdoc />
    public async Task<FileUploadSasUriResponse> GetFileUploadInformationAsync(string nameOfFileToUpload)
    {
        var fileUploadInformation = await _deviceClientWrapper.GetFileUploadSasUriAsync(nameOfFileToUpload);

        _loggingChannel.Log(() => $"Successfully got upload information for following file: {nameOfFileToUpload}", Severity.Information);

        return fileUploadInformation;
    }

    /// <inheritdoc />
    public async Task CompleteFileUploadAsync(FileUploadCompletionNotification notification)
    {
        await _deviceClientWrapper.CompleteFileUploadAsync(notification);
    }

    /// <inheritdoc />
    public async Task<IList<ReportResult>> SendMessageAsync(IList<ReportingMessage> messagesToSend)
    {
        // Recursive calls from the split path never reach this throw, because splitting only
        // happens for two or more messages, and each half then holds at least one.
        if (!messagesToSend.Any())
        {
            _loggingChannel.Log(() => "Given list of cloud messages is empty.", Severity.Warning);
            throw new ArgumentException("Parameter is invalid. List of CloudMessages does not contain any message to send.");
        }

        CloudMessage uploadMessage;
        try
        {
            // Only InvalidOperationException, which is raised when InstrumentId is missing, is
            // caught. If it happens inside a split, that half adds no results at all.
            uploadMessage = CreateCloudMessageToUpload(messagesToSend);
        }
        catch (InvalidOperationException e)
        {
            _loggingChannel.LogException(() => "Creation of D2C message failed.", e);
            return new List<ReportResult>(); //an empty list means all given messages are failed.
        }


        // The size check below measures the whole serialized envelope, including the compressed
        // payloads and the metadata, not the raw payloads.
        var serializedMessage = ConvertMessageToByteArray(uploadMessage);

        _loggingChannel.Log(() => "Successful converted message to byte array.", Severity.Information);

        var messageSizeIsValid = ValidateMessageSize(serializedMessage);

        _loggingChannel.Log(() => $"Converted message size is valid = {messageSizeIsValid}.", Severity.Warning);

        // Both the original messages and the serialized bytes are passed on. The fitting path
        // sends the bytes already built, and the split path rebuilds envelopes from the originals.
        return await SendOrSplitMessagesAsync(messagesToSend, messageSizeIsValid, serializedMessage);
    }

    #endregion

    #region private helpers

    /// <summary>
    /// Creates a <see cref="CloudMessage"/> and fills it with the data of the <see cref="ReportingMessage"/>.
    /// </summary>
    private CloudMessage CreateCloudMessageToUpload(IList<ReportingMessage> allProcessableMessages)
    {
        var compressedPayloads = CreateCompressedPayloads(allProcessableMessages);

        // The first message alone supplies the envelope's message type. Index 0 exists because
        // SendMessageAsync rejects empty lists before calling this.
        var firstMessage = allProcessableMessages[0];

        var instrumentId = _applicationConfiguration.GetValue<string>("IoTClient:Configuration:InstrumentId");

        // This exception is caught in SendMessageAsync and turned into an empty result list.
        if (instrumentId == null)
            throw new InvalidOperationException("InstrumentId can not be null. Please check the configuration.");

        // The literal 2 is the envelope version, which matches the "Version" property that
        // TrySendMessagesAsync sets on the outgoing IoT Hub message.
        var mainCloudMessageToSend = new CloudMessage(
            Guid.NewGuid(),
            firstMessage.MessageType.ToString(),
            DateTimeOffset.Now,
            2,
            compressedPayloads,
            instrumentId);

        _loggingChannel.Log(() => $"Message with following id created: {mainCloudMessageToSend.Id}", Severity.Warning);

        return mainCloudMessageToSend;
    }

    private List<PayloadWrapper> CreateCompressedPayloads(IList<ReportingMessage> allProcessableMessages)
    {
        var compressedPayloads = new List<PayloadWrapper>();

        foreach (var reportingMessage in allProcessableMessages)
        {
            // Each payload is compressed separately and keeps its own id, type, version and
            // timestamp, so one envelope carries several independent entries.
            var compressedPayload = new PayloadWrapper(
                reportingMessage.Id,
                CompressBytes(reportingMessage.Payload),
                reportingMessage.PayloadType,
                reportingMessage.PayloadVersion,
                reportingMessage.Timestamp);

            compressedPayloads.Add(compressedPayload);

            _loggingChannel.Log(() => $"Message with following id: {reportingMessage.Id} compressed and consolidated successfully.", Severity.Information);
        }

        return compressedPayloads;
    }

    private static byte[] ConvertMessageToByteArray(CloudMessage messageReadyToConvert)
    {
        var messageJson = JsonConvert.SerializeObject(messageReadyToConvert);

        return Encoding.UTF8.GetBytes(messageJson);
    }

    private async Task<List<ReportResult>> SendOrSplitMessagesAsync(IList<ReportingMessage> messagesToSend, bool messageSizeIsValid, byte[] serializedMessage)
    {
        List<ReportResult> reportResults;
        // A false size check never sends the oversized bytes; the whole batch is handed to the
        // halving path instead.
        if (messageSizeIsValid)
        {
            reportResults = await TrySendMessagesAsync(messagesToSend, serializedMessage);
        }
        else
        {
            reportResults = await SendSplittedListOfMessagesAsync(messagesToSend);
        }

        return reportResults;
    }

    #region handlers

    /// <summary>
    /// Only Connected, Disconnected_Retrying and Disconnected are published to bus subscribers.
    /// Disabled is just logged, and any other status value passes through the switch with no
    /// action.
    /// </summary>
    private void StatusChangesHandler(ConnectionStatus status, ConnectionStatusChangeReason reason)
    {
        switch (status)
        {
            case ConnectionStatus.Connected: //recovery from connection lost or regular client connection established
                _messageBus.Publish(MessageTopicName.CloudConnectionStatus.ToString(), CloudConnectionStatus.Connected);
                _loggingChannel.Log(() => $"Connection to cloud established.", Severity.Warning);
                break;

            case ConnectionStatus.Disabled: //usually when device is strong disconnected. it's rare and a kind of anomaly because disabled status not comes automatically
                _loggingChannel.Log(() => $"Connection to cloud disabled, reason: {reason}", Severity.Warning);
                break;

            case ConnectionStatus.Disconnected_Retrying:
                _messageBus.Publish(MessageTopicName.CloudConnectionStatus.ToString(), CloudConnectionStatus.Disconnected_Retrying);
                _loggingChannel.Log(() => $"Connection to cloud lost but retry is ongoing. Reason for connection lost: {reason}", Severity.Warning);
                break;

            case ConnectionStatus.Disconnected:
                _messageBus.Publish(MessageTopicName.CloudConnectionStatus.ToString(), CloudConnectionStatus.Disconnected);
                _loggingChannel.Log(() => $"Connection to cloud lost retry is not ongoing anymore. Reason for connection lost: {reason}", Severity.Warning);
                break;
        }
    }

    private Task ReceiveMessageCallbackAsync(Message message, object usercontext)
    {
        IncomingCloudMessage receivedCloudToDeviceMessage;

        try
        {
            // The message body is expected to be UTF-8 JSON that deserializes to
            // IncomingCloudMessage. Parse errors land in the catch below.
            var receivedMessageString = Encoding.UTF8.GetString(message.GetBytes());
            receivedCloudToDeviceMessage = JsonConvert.DeserializeObject<IncomingCloudMessage>(receivedMessageString);

            // This early return, the catch and the blank-type check all return before
            // CompleteAsync, so those messages are left unacknowledged.
            if (receivedCloudToDeviceMessage == null || receivedCloudToDeviceMessage.Payload == null)
            {
                _loggingChannel.Log(() => $"Unknown cloud to device message is received.", Severity.Warning);
                return Task.CompletedTask;
            }

            _loggingChannel.Log(() => $"Cloud to device message with following id received: {receivedCloudToDeviceMessage.Id}", Severity.Information);
        }
        catch (Exception e)
        {
            _loggingChannel.LogException(() => $"Error in {nameof(ReceiveMessageCallbackAsync)}, method will return as task completed.", e);
            return Task.CompletedTask;
        }

        if (string.IsNullOrWhiteSpace(receivedCloudToDeviceMessage.MessageType))
        {
            _loggingChannel.Log(() => $"Incoming message with id {receivedCloudToDeviceMessage.Id} has invalid message type", Severity.Information);
            return Task.CompletedTask;
        }

        // The bus topic comes from the message content itself, and the payload object is published
        // as deserialized, without further conversion.
        _messageBus.Publish(receivedCloudToDeviceMessage.MessageType, receivedCloudToDeviceMessage.Payload);
        _loggingChannel.Log(() => $"Message with id {receivedCloudToDeviceMessage.Id} is published to {receivedCloudToDeviceMessage.MessageType} topic", Severity.Information);

        // The message is acknowledged after publishing, whatever topic it named. The returned task
        // is not awaited here, so the log line below is written right after the call starts, not
        // after it finishes.
        _deviceClientWrapper.CompleteAsync(message);
        _loggingChannel.Log(() => $"{nameof(IDeviceClientWrapper.CompleteAsync)} acknowledgement is send for message with id {receivedCloudToDeviceMessage.Id}", Severity.Information);

        return Task.CompletedTask;
    }

    #endregion

    /// <summary>
    /// Splits the given list of messages in two and send them.
    /// </summary>
    /// <remarks>
    /// Important: method not made for too long list of messages.
    /// If the given message list is too long, this method will also fail.
    /// </remarks>
    private async Task<List<ReportResult>> SendSplittedListOfMessagesAsync(ICollection<ReportingMessage> messagesToSend)
    {
        // Integer division; with 5 messages the first half gets 2 and the second 3. A single
        // message that is still too large cannot be split and is reported as failed.
        if (messagesToSend.Count < 2)
            return CreateReportResults(messagesToSend, ReportingStatus.Failed);

        // Each half is rebuilt, serialized and size-checked again by SendMessageAsync, so an
        // oversized half is split once more. For example, 8 messages that are too large become 4
        // and 4, then possibly 2, 2, 2 and 2.
        var firstHalfCount = messagesToSend.Count / 2;

        var firstHalf = messagesToSend.Take(firstHalfCount).ToList();
        var secondHalf = messagesToSend.Skip(firstHalfCount).ToList();

        var result = new List<ReportResult>();

        // The halves are sent in sequence, first half before second. Result order therefore
        // follows the input order, unless a half drops out through the empty-list path.
        result.AddRange(await SendMessageAsync(firstHalf));
        var allIdsFromFirstHalf = string.Join(',', firstHalf.Select(x => x.Id));
        _loggingChannel.Log(() => $"Call SendMessageAsync for first half of messages successful: {allIdsFromFirstHalf}",
            Severity.Information);

        result.AddRange(await SendMessageAsync(secondHalf));
        var allIdsFromSecondHalf = string.Join(',', secondHalf.Select(x => x.Id));
        _loggingChannel.Log(() => $"Call SendMessageAsync for second half of messages successful: {allIdsFromSecondHalf}",
            Severity.Information);

        return result;
    }

    private async Task<List<ReportResult>> TrySendMessagesAsync(IList<ReportingMessage> uncompressedOriginalMessages,
        byte[] serializedMessageToSend)
    {
        // The content type and encoding describe the UTF-8 JSON envelope produced by
        // ConvertMessageToByteArray.
        var messageToSendToCloud = new Message(serializedMessageToSend)
        {
            ContentType = "application/JSON",
            ContentEncoding = "utf-8"
        };

        // The application properties repeat the envelope's message type and version, taken from
        // the first message, so they can be read without parsing the body.
        messageToSendToCloud.Properties.Add("MessageType", uncompressedOriginalMessages[0].MessageType.ToString());
        messageToSendToCloud.Properties.Add("Version", "2");

        var allGuidsAsString = string.Join(',', uncompressedOriginalMessages.Select(x => x.Id));

        // The single boolean from SendEventAsync decides one status for every message in the
        // batch. Success or failure is never reported per message.
        if (await _deviceClientWrapper.SendEventAsync(messageToSendToCloud))
        {
            _loggingChannel.Log(() => $"Successful send messages with following ids to cloud: {allGuidsAsString}",
                Severity.Information);
            return CreateReportResults(uncompressedOriginalMessages, ReportingStatus.Success);
        }
        else
        {
            _loggingChannel.Log(() => $"Error sending messages with following ids to cloud: {allGuidsAsString}",
                Severity.Information);
            return CreateReportResults(uncompressedOriginalMessages, ReportingStatus.Failed);
        }
    }

    private List<ReportResult> CreateReportResults(IEnumerable<ReportingMessage> messagesToCreateReports, ReportingStatus reportStatus)
    {
        var listOfReportedResults = new List<ReportResult>();

        // One result is produced for each input message, in input order, each with the same
        // status.
        foreach (var guidOfMessage in messagesToCreateReports.Select(x => x.Id))
        {
            listOfReportedResults.Add(new ReportResult(guidOfMessage, reportStatus));
            _loggingChannel.Log(() => $"Create report result successful, message id: {guidOfMessage}, status: {reportStatus}",
                Severity.Information);
        }

        return listOfReportedResults;
    }

    private bool ValidateMessageSize(byte[] arrayToCheckSize)
    {
        var arrayLengthInBytes = (long)arrayToCheckSize.Length;

        // Integer division truncates. 262,143 bytes gives 255 and passes the default limit, while
        // 262,144 bytes gives 256 and fails.
        var sizeInKilobyte = arrayLengthInBytes / SizeOfKbInBytes;

        _loggingChannel.Log(() => $"Calculated size for given compressed array: {sizeInKilobyte} kb", Severity.Information);

        return sizeInKilobyte <= GetMaxMessageSize();
    }

    private int GetMaxMessageSize()
    {
        // The section is read and bound on every call. A missing section gives null and falls back
        // to the default below.
        var configurations = _applicationConfiguration
            .GetSection("Configurations")
            .Get<CloudMessageInformation>();

        if (configurations == null)
        {
            _loggingChannel.Log(() => $"Cloud message information cannot be null. Extracting cloud message max size failed. Therefore default value of {DefaultMaxCloudMessageSizeInKb}kb will be returned.", Severity.Error);
            return DefaultMaxCloudMessageSizeInKb;
        }

        var messageSizeFromConfig = configurations.CloudMaxMessageSizeInKb;

        // Accepted values run from 1 to 255. For example, 0 or 300 both yield 255, while 100 is
        // returned as is.
        if (messageSizeFromConfig <= 0 || messageSizeFromConfig > DefaultMaxCloudMessageSizeInKb)
        {
            _loggingChannel.Log(
                () =>
                    $"Extracted maximum size of cloud message from configuration is out of range. Therefore default value of {DefaultMaxCloudMessageSizeInKb}kb will be returned.",
                Severity.Error);
            return DefaultMaxCloudMessageSizeInKb;
        }

        _loggingChannel.Log(() => $"Read following cloud message size from config file: {messageSizeFromConfig}",
            Severity.Information);

        return messageSizeFromConfig;
    }

    private static byte[] CompressBytes(byte[] bytes)
    {
        using (var outputStream = new MemoryStream())
        {
            // Closing the GZipStream writes the last compressed block and the gzip footer into
            // outputStream. ToArray taken earlier would return an incomplete gzip stream.
            // MemoryStream.ToArray still works after the stream has been closed.
            using (var gZipStream = new GZipStream(outputStream, CompressionLevel.SmallestSize))
            {
                gZipStream.Write(bytes, 0, bytes.Length);

                // Close the GZipStream before accessing the output stream
                gZipStream.Close();

                // Get the compressed bytes from the output stream
                return outputStream.ToArray();
            }
        }
    }

    #endregion

    #region Message Bus

    private void SubscribeMessageBusTopics()
    {
        // The reconnect topic and the authentication refresh topic are both routed to the same
        // disconnect-then-connect handler.
        _messageBus.Subscribe(MessageTopicName.ConnectToCloud.ToString(), OnConnectToCloudHandler);
        _messageBus.Subscribe(MessageTopicName.ReconnectToCloud.ToString(), OnReConnectToCloudHandler);
        _messageBus.Subscribe(MessageTopicName.AuthenticationCloudRefresh.ToString(), OnReConnectToCloudHandler);
    }

    /// <summary>
    /// The bus message content is ignored; receiving the topic alone starts a connection attempt.
    /// </summary>
    private async void OnConnectToCloudHandler(object message)
    {
        if (!await ConnectToCloudAsync())
            _loggingChannel.Log(() => $"Could not able to establish a connection to cloud", Severity.Critical);
    }

    private async void OnReConnectToCloudHandler(object message)
    {
        // A failed disconnect is only logged, and the connect attempt still follows. The receive
        // handler is therefore registered again on each successful reconnect.
        if (!await DisconnectFromCloudAsync())
            _loggingChannel.Log(() => $"Could not able to close the connection to cloud", Severity.Critical);

        if (!await ConnectToCloudAsync())
            _loggingChannel.Log(() => $"Could not able to establish a connection to cloud", Severity.Critical);
    }

    #endregion
}
