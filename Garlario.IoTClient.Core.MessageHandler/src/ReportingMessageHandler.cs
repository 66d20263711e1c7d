using System.Collections.Concurrent;
using System.Text;
using Microsoft.Extensions.Configuration;
using Garlario.IoTClient.Common.Services.Serialization;
using Garlario.IoTClient.Common.Util.HashSet;
using Garlario.IoTClient.Core.Contracts;
using Garlario.IoTClient.Core.Contracts.FileUploader;
using Garlario.IoTClient.Core.IoTHubClient;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.MessageHandler;

public class ReportingMessageHandler : IMessagesSender, IDisposable
{
    private const int DelayProcessNextFileMessageInMilliseconds = 100;
    private const int DefaultDelayProcessRetryFailedMessagesInSeconds = 600;
    private const int DefaultDaysThresholdToPurgeRetryFailedMessagesInDays = 5;
    private static readonly SemaphoreSlim UploadFileSemaphore = new(1);
    private readonly CancellationTokenSource _pendingFileMessagesCancellationTokenSource = new();
    private readonly CancellationTokenSource _retryFailedFileMessagesCancellationTokenSource = new();
    private readonly IIoTHubModule _iotHubModule;
    private readonly IFileUploader _fileUploader;
    private readonly IConfiguration _configuration;
    private readonly ILoggingChannel _loggingChannel;
    private readonly int _delayProcessRetryFailedMessagesInSeconds;
    private readonly int _daysThresholdToPurgeRetryFailedMessagesInDays;

    private ConcurrentHashSet<ReportingMessage> PurgedFileMessages { get; } = new();

    private ConcurrentHashSet<ReportingMessage?> CompletedFileMessages { get; } = new();

    private ConcurrentHashSet<ReportingMessage?> PendingFileMessages { get; } = new();

    private ConcurrentQueue<ReportingMessage> RetryFailedFileMessages { get; } = new();

    public ReportingMessageHandler(
        [NotNull] ILoggingChannelFactory loggingChannelFactory,
        [NotNull] IIoTHubModule iotHubModule,
        [NotNull] IFileUploader fileUploader,
        [NotNull] IConfiguration configuration)
    {
        PreCondition.AssertNotNull(iotHubModule, nameof(iotHubModule));
        PreCondition.AssertNotNull(fileUploader, nameof(fileUploader));
        PreCondition.AssertNotNull(configuration, nameof(configuration));
        PreCondition.AssertNotNull(loggingChannelFactory, nameof(loggingChannelFactory));

        _iotHubModule = iotHubModule;
        _fileUploader = fileUploader;
        _configuration = configuration;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ReportingMessageHandler));

        TryGetConfigurationParameter("DelayProcessRetryFailedMessages",
            DefaultDelayProcessRetryFailedMessagesInSeconds, out _delayProcessRetryFailedMessagesInSeconds);
        TryGetConfigurationParameter("DaysThresholdToPurgeRetryFailedMessages",
            DefaultDaysThresholdToPurgeRetryFailedMessagesInDays, out _daysThresholdToPurgeRetryFailedMessagesInDays);

        _loggingChannel.Log(() => $"Configuration parameter " +
                                     $"DelayProcessRetryFailedMessages {_delayProcessRetryFailedMessagesInSeconds} " +
                                     $"and " +
                                     $" DaysThresholdToPurgeRetryFailedMessages {_daysThresholdToPurgeRetryFailedMessagesInDays}");
        ProcessMessages();
    }

    public async Task<IEnumerable<Garlario.IoTClient.ReportingModule.Contracts.ReportResult>> SendMessagesAsync(IReadOnlyList<ReportingMessage> messages)
    {
        if (!messages.Any())
        {
            _loggingChannel.Log(() => "Received reporting message list is empty.");
            return Enumerable.Empty<Garlario.IoTClient.ReportingModule.Contracts.ReportResult>();
        }

        ContentType contentType = messages[index: 0].ContentType;
        _loggingChannel.Log(() =>
            $"Message Id's for content type {contentType} to process:\n{string.Join(separator: ",\n", messages.Select(m => m.Id.ToString()))}");
        return await HandleMessagesAsync(messages, contentType);
    }

    private void TryGetConfigurationParameter<T>(string parameter, T defaultValue, out T value)
    {
        value = _configuration.GetSection("ReportingMessage")
            .GetValue(parameter, defaultValue) ?? defaultValue;
    }

    private void ProcessMessages()
    {
        Task.Run(async () => await ProcessRetryFailedFileMessagesAsync(_retryFailedFileMessagesCancellationTokenSource.Token));
        Task.Run(async () => await ProcessPendingFileMessagesAsync(_pendingFileMessagesCancellationTokenSource.Token));
    }

    private async Task ProcessRetryFailedFileMessagesAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                await RetryFailedFileMessagesAsync(cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _loggingChannel.Log(() => $"Processing of retrying of failed messages threw: {ex}", Severity.Error);
            }

            await Task.Delay(TimeSpan.FromSeconds(_delayProcessRetryFailedMessagesInSeconds), cancellationToken);
        }
    }

    private async Task ProcessPendingFileMessagesAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                await ProcessNextPendingFileMessageAsync();
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _loggingChannel.Log(() => $"Processing of pending file messages threw: {ex}", Severity.Error);
            }

            await Task.Delay(TimeSpan.FromMilliseconds(DelayProcessNextFileMessageInMilliseconds), cancellationToken);
        }
    }

    private async Task RetryFailedFileMessagesAsync(CancellationToken cancellationToken)
    {
        PurgeRetryFailedMessages(_daysThresholdToPurgeRetryFailedMessagesInDays);

        if (RetryFailedFileMessages.IsEmpty)
        {
            return;
        }

        _loggingChannel.Log(() => "Processing of retrying of failed message started.");
        Queue<ReportingMessage> failedMessages = new();

        while (!cancellationToken.IsCancellationRequested && RetryFailedFileMessages.TryDequeue(out ReportingMessage? message))
        {
            FileUploaderResult result = await UploadFileAsync(Encoding.UTF8.GetString(message.Payload));

            if (result.Status == Status.Failed)
            {
                failedMessages.Enqueue(message);
                _loggingChannel.Log(() => $"Failed uploading file (failed list) to Blob storage for message id {message.Id}",
                    Severity.Error);
            }
            else if (result.Status == Status.Uploaded && await SendFileMessageToCloudAsync(message, result))
            {
                CompletedFileMessages.Add(message);
                LogSuccessfullyProcessedMessage(message);
            }
            else
            {
                failedMessages.Enqueue(message);
                _loggingChannel.Log(() => $"Failed sending file (failed list) to cloud for message id {message.Id}",
                    Severity.Error);
            }

            await Task.Delay(TimeSpan.FromMilliseconds(DelayProcessNextFileMessageInMilliseconds), cancellationToken);
        }

        _loggingChannel.Log(() => "Processing of retrying of failed message completed.");
        TransferFailedFileMessages(failedMessages, RetryFailedFileMessages);
    }

    private static void TransferFailedFileMessages(Queue<ReportingMessage> source, ConcurrentQueue<ReportingMessage> target)
    {
        while (source.TryDequeue(out ReportingMessage? message))
        {
            target.Enqueue(message);
        }
    }

    private void PurgeRetryFailedMessages(int daysThreshold)
    {
        DateTimeOffset thresholdDate = DateTimeOffset.Now.AddDays(-daysThreshold);
        ConcurrentQueue<ReportingMessage> filteredQueue = new();
        IEnumerable<ReportingMessage> retryFailedFileMessages = RetryFailedFileMessages.ToList();

        if (!retryFailedFileMessages.Any() || !retryFailedFileMessages.Any(message => message.Timestamp < thresholdDate))
        {
            _loggingChannel.Log(() => "There are no old messages to purge.");
            return;
        }

        while (RetryFailedFileMessages.TryDequeue(out ReportingMessage? message))
        {
            if (message.Timestamp < thresholdDate)
            {
                PurgedFileMessages.Add(message);
            }
            else
            {
                filteredQueue.Enqueue(message);
            }
        }

        while (filteredQueue.TryDequeue(out ReportingMessage? message))
        {
            RetryFailedFileMessages.Enqueue(message);
        }

        _loggingChannel.Log(() => "Purging of old failed messages completed.");
    }

    private async Task ProcessNextPendingFileMessageAsync()
    {
        ReportingMessage? message = GetNextPendingFileMessage();
        if (message is null)
        {
            return;
        }

        _loggingChannel.Log(() => $"Started processing of next pending file messages {message.Id}.");
        FileUploaderResult result = await UploadFileAsync(Encoding.UTF8.GetString(message.Payload));

        if (result.Status == Status.Failed)
        {
            PendingFileMessages.Remove(message);
            RetryFailedFileMessages.Enqueue(message);
            _loggingChannel.Log(() => $"Failed uploading file (pending list) to Blob storage for message id: {message.Id}",
                Severity.Error);
            return;
        }

        if (!await SendFileMessageToCloudAsync(message, result))
        {
            PendingFileMessages.Remove(message);
            RetryFailedFileMessages.Enqueue(message);
            _loggingChannel.Log(() => $"Failed sending file(pending list) to cloud for message id: {message.Id}",
                Severity.Error);
            return;
        }

        PendingFileMessages.Remove(message);
        CompletedFileMessages.Add(message);
        LogSuccessfullyProcessedMessage(message);
    }

    private async Task<FileUploaderResult> UploadFileAsync(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return new FileUploaderResult(Status.Failed, string.Empty, string.Empty, string.Empty);
        }

        await UploadFileSemaphore.WaitAsync();   // Waits until there's an available slot

        try
        {
            FileUploaderResult result = await _fileUploader.UploadFileAsync(filePath);
            _loggingChannel.Log(() => "Successfully uploaded file " + filePath + " to blob storage.");
            return result;
        }
        finally
        {
            UploadFileSemaphore.Release();  // Release the slot when done
        }
    }

    private ReportingMessage? GetNextPendingFileMessage()
    {
        if (!PendingFileMessages.Any())
        {
            return null;
        }

        List<ReportingMessage> messages = PendingFileMessages.ToList();

        ReportingMessage? message = messages.OrderBy(p => p.Priority)
            .ThenBy(d => d.Timestamp)
            .FirstOrDefault();

        if (message is not null)
        {
            _loggingChannel.Log(() => $"Start processing next pending file message id {message.Id}");
        }

        return message;
    }

    private async Task<bool> SendFileMessageToCloudAsync(ReportingMessage message, FileUploaderResult result)
    {
        var fileUploadedPayload = new FileUploadedPayload(result.Filename, result.Path, result.Host);
        byte[] serializedPayload = JsonSerializerWrapper.SerializeToUtf8Bytes(fileUploadedPayload);

        var payload = new ReportingPayload(serializedPayload, message.PayloadType, message.PayloadVersion);

        var messageToSend = new ReportingMessage(message.Id, message.MessageType, message.ContentType, message.Priority,
            message.Timestamp,
            payload);

        IList<Garlario.IoTClient.Core.Contracts.ReportResult> messageResult =
            await _iotHubModule.SendMessageAsync(new List<ReportingMessage> { messageToSend });

        if (!messageResult.Any())
        {
            return false;
        }

        _loggingChannel.Log(() => $"Successfully notified file messages {message.Id} to cloud.");
        return messageResult.Select(cm => cm.Status == Garlario.IoTClient.Core.Contracts.ReportingStatus.Succeeded)
            .First();
    }

    private async Task<List<Garlario.IoTClient.ReportingModule.Contracts.ReportResult>> HandleMessagesAsync(
        IEnumerable<ReportingMessage> messages, ContentType contentType)
    {
        return contentType switch
        {
            ContentType.Text => await HandleTextMessagesAsync(messages),
            // Encrypted content is a path to an encrypted file (the FluentEvo plug-in's HardwareSender), so it is uploaded as a file too.
            ContentType.File or ContentType.Encrypted => await HandleFileMessagesAsync(messages),
            // Every other content type carries its data and is sent as text.
            _ => await HandleTextMessagesAsync(messages)
        };
    }

    private async Task<List<Garlario.IoTClient.ReportingModule.Contracts.ReportResult>> HandleTextMessagesAsync(
        IEnumerable<ReportingMessage> messages)
    {
        IList<Garlario.IoTClient.Core.Contracts.ReportResult> reportResultList =
            await _iotHubModule.SendMessageAsync(messages.ToList());

        var convertedList =
            reportResultList.Select(s =>
                    new Garlario.IoTClient.ReportingModule.Contracts.ReportResult(s.Id, (Garlario.IoTClient.ReportingModule.Contracts.ReportingStatus)s.Status, string.Empty))
                .ToList();

        _loggingChannel.Log(() =>
            $"Text messages successfully send to cloud :\n" +
            $"{string.Join(separator: ",\n", convertedList.Select(m => m.Id.ToString()))}");

        var fileMessageResults = GetFileMessagesResultToPublish();
        fileMessageResults.AddRange(convertedList);
        return fileMessageResults;
    }

    private async Task<List<Garlario.IoTClient.ReportingModule.Contracts.ReportResult>> HandleFileMessagesAsync(
        IEnumerable<ReportingMessage> messages) =>
        await Task.Run(() =>
        {
            IEnumerable<ReportingMessage> filterMessages = messages.Except(RetryFailedFileMessages.ToList());
            filterMessages = filterMessages.Except(CompletedFileMessages.ToList());

            _loggingChannel.Log(() =>
                $"File messages after filtering, before adding them to pending list:\n" +
                $"{string.Join(separator: ",\n", filterMessages.Select(m => m.Id.ToString()))}");

            foreach (ReportingMessage message in filterMessages)
            {
                PendingFileMessages.Add(message);
            }

            return GetFileMessagesResultToPublish();
        });

    private List<Garlario.IoTClient.ReportingModule.Contracts.ReportResult> GetFileMessagesResultToPublish()
    {
        List<Garlario.IoTClient.ReportingModule.Contracts.ReportResult> messagesToPublish = new();
        List<ReportingMessage> purgedConcurrentMessages = PurgedFileMessages.ToList();

        List<Garlario.IoTClient.ReportingModule.Contracts.ReportResult> purgedMessages =
            purgedConcurrentMessages.Select(pm =>
                new Garlario.IoTClient.ReportingModule.Contracts.ReportResult(pm.Id,
                    Garlario.IoTClient.ReportingModule.Contracts.ReportingStatus.Delivered,
                    string.Empty)).ToList();

        List<ReportingMessage> completedConcurrentMessages = CompletedFileMessages.ToList();

        List<Garlario.IoTClient.ReportingModule.Contracts.ReportResult> completedMessages =
            completedConcurrentMessages.Select(cm =>
                new Garlario.IoTClient.ReportingModule.Contracts.ReportResult(cm.Id,
                    Garlario.IoTClient.ReportingModule.Contracts.ReportingStatus.Succeeded,
                    string.Empty)).ToList();

        messagesToPublish.AddRange(purgedMessages!);
        messagesToPublish.AddRange(completedMessages!);

        foreach (ReportingMessage pm in purgedConcurrentMessages)
        {
            PurgedFileMessages.Remove(pm);
        }

        foreach (ReportingMessage cm in completedConcurrentMessages)
        {
            CompletedFileMessages.Remove(cm);
        }

        _loggingChannel.Log(() =>
            $"Total no of completed {completedMessages.Count} & purged {purgedMessages.Count} messages sent back");
        return messagesToPublish;
    }

    private void LogSuccessfullyProcessedMessage(ReportingMessage message) =>
        _loggingChannel.Log(() => $"Successfully processed & added to completed list: {message.Id}");

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        _pendingFileMessagesCancellationTokenSource.Cancel();
        _retryFailedFileMessagesCancellationTokenSource.Cancel();
        PurgedFileMessages.Dispose();
        PendingFileMessages.Dispose();
        CompletedFileMessages.Dispose();
        RetryFailedFileMessages.Clear();
        _pendingFileMessagesCancellationTokenSource.Dispose();
        _retryFailedFileMessagesCancellationTokenSource.Dispose();
    }
}
