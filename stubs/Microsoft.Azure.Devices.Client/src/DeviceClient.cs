// Stand-in for the IoT hub device SDK (Microsoft.Azure.Devices.Client): the device client.
// The hub is a folder on this machine: <root>/<HostName>/<DeviceId>, where <root> is the environment variable
// IOTHUB_STANDIN_DIR or, without it, <temp folder>/iothub-standin. Inside it:
//   d2c/                  each sent message as a JSON file (Properties, ContentType, ContentEncoding, Body in base64)
//   c2d/inbox/            cloud-to-device messages to deliver (*.json, in name order); moved to c2d/delivered/
//                         when handed to the receive handler and to c2d/completed/ by CompleteAsync
//   blobs/<container>/    uploaded files (the blob address of GetFileUploadSasUriAsync points here)
//   blobs/notifications/  one JSON file per CompleteFileUploadAsync
using System.Text.Json;
using Microsoft.Azure.Devices.Client.Exceptions;
using Microsoft.Azure.Devices.Client.Transport;

namespace Microsoft.Azure.Devices.Client;

/// <summary>
/// Imitates the IoT hub device client with one folder per device. OpenAsync creates the subfolders
/// and reports Connected. SendEventAsync writes each message to d2c/ as a .tmp file and then
/// renames it, so a reader never sees a half-written file. A background loop checks c2d/inbox every
/// 100 ms and moves each file to delivered/ before handing it to the callback. Sending, receiving,
/// completing and uploading throw until OpenAsync has run.
/// </summary>
public class DeviceClient : IDisposable, IAsyncDisposable
{
    private const string ContainerName = "uploads";
    private static readonly TimeSpan InboxPollInterval = TimeSpan.FromMilliseconds(100);

    private readonly string _hostName;
    private readonly string _hubFolder;
    private readonly object _lock = new();
    private ConnectionStatusChangesHandler? _statusChangesHandler;
    private CancellationTokenSource? _receiveLoop;
    private long _sequence;
    private bool _open;
    private bool _disposed;

    private DeviceClient(string hostName, string deviceId)
    {
        _hostName = hostName;
        var root = Environment.GetEnvironmentVariable("IOTHUB_STANDIN_DIR");
        if (string.IsNullOrWhiteSpace(root))
        {
            root = Path.Combine(Path.GetTempPath(), "iothub-standin");
        }

        _hubFolder = Path.Combine(root, hostName, deviceId);
    }

    /// <summary>
    /// Stored but never read here, whereas the SDK's client uses it as the timeout of its
    /// operations.
    /// </summary>
    public uint OperationTimeoutInMilliseconds { get; set; }

    /// <summary>
    /// Parses "HostName=...;DeviceId=...;SharedAccessKey=..."; a string without one of them is refused.
    /// </summary>
    public static DeviceClient CreateFromConnectionString(string connectionString, ITransportSettings[] transportSettings)
    {
        if (string.IsNullOrWhiteSpace(connectionString))
        {
            throw new ArgumentNullException(nameof(connectionString));
        }

        var parts = connectionString.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(part => part.Split('=', 2))
            .Where(pair => pair.Length == 2 && pair[1].Length > 0)
            .ToDictionary(pair => pair[0], pair => pair[1], StringComparer.OrdinalIgnoreCase);

        foreach (var key in new[] { "HostName", "DeviceId", "SharedAccessKey" })
        {
            if (!parts.ContainsKey(key))
            {
                throw new FormatException($"The connection string is missing the property: {key}");
            }
        }

        if (parts["HostName"].IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || parts["DeviceId"].IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            throw new FormatException("The connection string has an invalid HostName or DeviceId.");
        }

        return new DeviceClient(parts["HostName"], parts["DeviceId"]);
    }

    public void SetConnectionStatusChangesHandler(ConnectionStatusChangesHandler? statusChangesHandler)
    {
        _statusChangesHandler = statusChangesHandler;
    }

    public Task OpenAsync()
    {
        ThrowIfDisposed();
        try
        {
            foreach (var folder in new[] { "d2c", "c2d/inbox", "c2d/delivered", "c2d/completed", "blobs/notifications" })
            {
                Directory.CreateDirectory(Path.Combine(_hubFolder, folder));
            }
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            _statusChangesHandler?.Invoke(ConnectionStatus.Disconnected_Retrying, ConnectionStatusChangeReason.Communication_Error);
            throw new IotHubCommunicationException($"The hub folder {_hubFolder} cannot be opened.", e);
        }

        _open = true;
        _statusChangesHandler?.Invoke(ConnectionStatus.Connected, ConnectionStatusChangeReason.Connection_Ok);
        return Task.CompletedTask;
    }

    public Task CloseAsync()
    {
        StopReceiveLoop();
        if (_open)
        {
            _open = false;
            _statusChangesHandler?.Invoke(ConnectionStatus.Disabled, ConnectionStatusChangeReason.Client_Close);
        }

        return Task.CompletedTask;
    }

    public Task SendEventAsync(Message message)
    {
        ArgumentNullException.ThrowIfNull(message);
        ThrowIfNotOpen();

        var record = new Dictionary<string, object?>
        {
            ["Properties"] = message.Properties,
            ["ContentType"] = message.ContentType,
            ["ContentEncoding"] = message.ContentEncoding,
            ["Body"] = Convert.ToBase64String(message.GetBytes())
        };
        var name = $"{Interlocked.Increment(ref _sequence):D6}-{DateTime.UtcNow:yyyyMMddHHmmssfff}.json";
        var temporary = Path.Combine(_hubFolder, "d2c", name + ".tmp");
        File.WriteAllBytes(temporary, JsonSerializer.SerializeToUtf8Bytes(record));
        File.Move(temporary, Path.Combine(_hubFolder, "d2c", name));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Starts handing the inbox messages to the callback (a null callback stops it).
    /// </summary>
    public Task SetReceiveMessageHandlerAsync(ReceiveMessageCallback? messageHandler, object userContext)
    {
        ThrowIfNotOpen();
        StopReceiveLoop();
        if (messageHandler != null)
        {
            var loop = new CancellationTokenSource();
            lock (_lock)
            {
                _receiveLoop = loop;
            }

            _ = Task.Run(() => ReceiveLoopAsync(messageHandler, userContext, loop.Token));
        }

        return Task.CompletedTask;
    }

    public async Task CompleteAsync(Message message)
    {
        ArgumentNullException.ThrowIfNull(message);
        ThrowIfNotOpen();
        await Task.Yield();
        File.Move(Path.Combine(_hubFolder, "c2d", "delivered", message.LockToken ?? string.Empty),
            Path.Combine(_hubFolder, "c2d", "completed", message.LockToken ?? string.Empty), true);
    }

    public Task<FileUploadSasUriResponse> GetFileUploadSasUriAsync(FileUploadSasUriRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        ThrowIfNotOpen();
        if (string.IsNullOrWhiteSpace(request.BlobName) || request.BlobName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            throw new ArgumentException("Invalid blob name.", nameof(request));
        }

        Directory.CreateDirectory(Path.Combine(_hubFolder, "blobs", ContainerName));
        // The SAS token is empty and the blob address is a path in the hub folder, whereas the
        // service hands out a token for a storage account.
        return Task.FromResult(new FileUploadSasUriResponse
        {
            CorrelationId = Guid.NewGuid().ToString(),
            HostName = _hostName,
            ContainerName = ContainerName,
            BlobName = request.BlobName,
            SasToken = string.Empty,
            BlobFolder = Path.Combine(_hubFolder, "blobs")
        });
    }

    public Task CompleteFileUploadAsync(FileUploadCompletionNotification notification)
    {
        ArgumentNullException.ThrowIfNull(notification);
        ThrowIfNotOpen();
        if (!Guid.TryParse(notification.CorrelationId, out var correlationId))
        {
            throw new ArgumentException("Unknown correlation id.", nameof(notification));
        }

        File.WriteAllBytes(Path.Combine(_hubFolder, "blobs", "notifications", $"{correlationId}.json"),
            JsonSerializer.SerializeToUtf8Bytes(notification));
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        StopReceiveLoop();
        _open = false;
        _disposed = true;
    }

    public ValueTask DisposeAsync()
    {
        Dispose();
        return ValueTask.CompletedTask;
    }

    private async Task ReceiveLoopAsync(ReceiveMessageCallback messageHandler, object userContext, CancellationToken token)
    {
        var inbox = Path.Combine(_hubFolder, "c2d", "inbox");
        while (!token.IsCancellationRequested)
        {
            var files = Directory.Exists(inbox) ? Directory.GetFiles(inbox, "*.json") : Array.Empty<string>();
            foreach (var file in files.OrderBy(f => f, StringComparer.Ordinal))
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                var name = Path.GetFileName(file);
                var delivered = Path.Combine(_hubFolder, "c2d", "delivered", name);
                try
                {
                    File.Move(file, delivered, true);
                    await messageHandler(new Message(await File.ReadAllBytesAsync(delivered, token)) { LockToken = name }, userContext);
                }
                catch (Exception)
                {
                    // A message that cannot be read or handled stays in delivered/, as a hub keeps an unacknowledged message.
                }
            }

            try
            {
                await Task.Delay(InboxPollInterval, token);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    private void StopReceiveLoop()
    {
        lock (_lock)
        {
            _receiveLoop?.Cancel();
            _receiveLoop = null;
        }
    }

    private void ThrowIfDisposed()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
    }

    private void ThrowIfNotOpen()
    {
        ThrowIfDisposed();
        if (!_open)
        {
            throw new IotHubCommunicationException("The client is not connected to the hub.");
        }
    }
}
