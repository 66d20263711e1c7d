/*
 * Joins the cloud module as the host does and checks its behaviour through the files the hub side
 * writes. Sent messages are JSON files under d2c. Incoming messages are dropped into c2d/inbox and
 * then moved to delivered or completed. Uploads land under blobs/uploads, with a record under
 * blobs/notifications. Each test builds a module with CreateModule, watches the
 * CloudConnectionStatus topic, and for events that happen in the background polls with
 * WaitUntilAsync.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Util;
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.IoTClient.Core.Contracts.FileUploader;
using Garlario.IoTClient.Core.Domain;
using Garlario.IoTClient.Core.IoTHubClient;
using Garlario.IoTClient.ReportingModule.Contracts;
using CoreStatus = Garlario.IoTClient.Core.Contracts.ReportingStatus;
using Uploader = Garlario.IoTClient.Core.BlobStorageFileUploader.BlobStorageFileUploader;

namespace Garlario.IoTClient.Cloud.Tests;

/// <summary>
/// The cloud module as the host joins it (DeviceClientWrapper over ClientConfigurationProvider, IoTHubModule on the
/// message bus, BlobStorageFileUploader), running on the device SDK stand-in whose hub is a temp folder.
/// </summary>
public sealed class CloudConnectionTests : IDisposable
{
    /// <summary>
    /// A fresh host name for each test instance keeps the hub folders of tests running at the same
    /// time apart.
    /// </summary>
    private readonly string _host = "hub-" + Guid.NewGuid().ToString("N");
    private readonly string _hubFolder;
    private readonly IMessageBus _bus;
    private readonly ConcurrentQueue<object> _statuses = new();

    public CloudConnectionTests()
    {
        var root = Environment.GetEnvironmentVariable("IOTHUB_STANDIN_DIR");
        // The IOTHUB_STANDIN_DIR variable can move the base folder. When it is unset or blank, the
        // system temp folder is used.
        _hubFolder = Path.Combine(string.IsNullOrWhiteSpace(root) ? Path.Combine(Path.GetTempPath(), "iothub-standin") : root, _host, "device-1");
        // The message bus type is found by name and created with nonPublic set to true, so a
        // constructor that is not public can still be used.
        _bus = (IMessageBus)Activator.CreateInstance(
            Assembly.Load("Garlario.IoTClient.Core.MessageBus").GetType("Garlario.IoTClient.Core.MessageBus.MessageBus")!, true)!;
        // Every published connection status is queued in order, so tests can assert the exact
        // sequence.
        _bus.Subscribe("CloudConnectionStatus", status => _statuses.Enqueue(status));
    }

    public void Dispose()
    {
        // This deletes the per-host parent of device-1, not just the device folder. That also
        // removes report.txt, which the upload test writes there.
        var hostFolder = Path.GetDirectoryName(_hubFolder)!;
        if (Directory.Exists(hostFolder))
        {
            Directory.Delete(hostFolder, true);
        }
    }

    private IoTHubModule CreateModule(string maxMessageSizeInKb = "255", string? connectionString = null)
    {
        // The default connection string carries a key. ConnectionStringWithoutKeyIsRefused passes
        // one without it. maxMessageSizeInKb lets the split test shrink the limit.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["IoTClient:Configuration:ConnectionString"] = connectionString ?? $"HostName={_host};DeviceId=device-1;SharedAccessKey=a2V5",
            ["IoTClient:Configuration:InstrumentId"] = "instrument-7",
            ["Configurations:CloudMaxMessageSizeInKb"] = maxMessageSizeInKb,
            ["Configurations:CloudOperationTimeoutInMs"] = "5000"
        }).Build();
        var logging = NullLogging.Factory;
        var settings = new ClientConfigurationProvider(logging, configuration, new WebProxyFactory(), Options.Create(new AppSettingsConfigurations()));
        return new IoTHubModule(logging, new DeviceClientWrapper(logging, settings), _bus, configuration);
    }

    private static ReportingMessage CreateMessage(byte[] payload) =>
        new(Guid.NewGuid(), MessageType.HardwareData, ContentType.Text, Priority.High, DateTimeOffset.UtcNow, new ReportingPayload(payload, "Hardware", 3));

    /// <summary>
    /// Files are ordered by name, so the array follows the order in which the hub stored them.
    /// </summary>
    private JsonElement[] SentMessages() => Directory.GetFiles(Path.Combine(_hubFolder, "d2c"), "*.json").Order()
        .Select(file => JsonDocument.Parse(File.ReadAllBytes(file)).RootElement).ToArray();

    /// <summary>
    /// The Body property holds the cloud message's JSON as base64, so it is decoded before parsing.
    /// </summary>
    private static JsonElement Body(JsonElement sent) => JsonDocument.Parse(Convert.FromBase64String(sent.GetProperty("Body").GetString()!)).RootElement;

    /// <summary>
    /// Each payload in the body is gzip-compressed and base64-encoded. This reverses both steps to
    /// get the original bytes.
    /// </summary>
    private static byte[] Gunzip(string base64)
    {
        using var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress);
        using var output = new MemoryStream();
        gzip.CopyTo(output);
        return output.ToArray();
    }

    private static async Task WaitUntilAsync(Func<bool> condition)
    {
        // Polls up to 600 times, 50 ms apart, which is about 30 seconds. The final assert turns a
        // timeout into a test failure instead of a silent pass.
        for (var i = 0; i < 600 && !condition(); i++)
        {
            await Task.Delay(50);
        }

        Assert.True(condition());
    }

    [Fact]
    public async Task ConnectPublishesConnected_DisconnectClosesAndSendingThenFails()
    {
        var module = CreateModule();

        Assert.True(await module.ConnectToCloudAsync());
        // Connecting publishes exactly one status, Connected.
        Assert.Equal(new object[] { CloudConnectionStatus.Connected }, _statuses.ToArray());

        // The wrapper detaches the status handler before closing, so closing publishes nothing more.
        Assert.True(await module.DisconnectFromCloudAsync());
        Assert.Single(_statuses);

        var message = CreateMessage(Encoding.UTF8.GetBytes("offline"));
        var results = await module.SendMessageAsync(new[] { message });
        // After the disconnect, sending reports Failed for the message instead of throwing, and no
        // file reaches d2c.
        Assert.Equal((message.Id, CoreStatus.Failed), (results.Single().Id, results.Single().Status));
        Assert.Empty(SentMessages());
    }

    [Fact]
    public async Task FreshRegistrationConnects()
    {
        CreateModule();

        // No connect call is made here. Publishing fresh credentials on this topic alone must make
        // the module connect, so the test waits for Connected.
        _bus.Publish("AuthenticationCloudRefresh", $"HostName={_host};DeviceId=device-1;SharedAccessKey=a2V5");

        await WaitUntilAsync(() => _statuses.Contains(CloudConnectionStatus.Connected));
    }

    [Fact]
    public async Task ConnectionStringWithoutKeyIsRefused()
    {
        var module = CreateModule(connectionString: $"HostName={_host};DeviceId=device-1");

        Assert.False(await module.ConnectToCloudAsync());
        // A refused connection string publishes no status at all.
        Assert.Empty(_statuses);
    }

    [Fact]
    public async Task SendMessageAsync_SendsOneJsonCloudMessageWithGzipPayloads()
    {
        var module = CreateModule();
        await module.ConnectToCloudAsync();
        var messages = new[] { CreateMessage(Encoding.UTF8.GetBytes("first")), CreateMessage(Encoding.UTF8.GetBytes("second")) };

        var results = await module.SendMessageAsync(messages);

        // Results come back in input order, one per message.
        Assert.Equal(messages.Select(m => (m.Id, CoreStatus.Success)), results.Select(r => (r.Id, r.Status)));
        // Both messages travel in one cloud message. Its properties and content type are fixed,
        // and the body carries the configured instrument id and an array of payloads, each with
        // its message id.
        var sent = Assert.Single(SentMessages());
        Assert.Equal("HardwareData", sent.GetProperty("Properties").GetProperty("MessageType").GetString());
        Assert.Equal("2", sent.GetProperty("Properties").GetProperty("Version").GetString());
        Assert.Equal("application/JSON", sent.GetProperty("ContentType").GetString());
        var body = Body(sent);
        Assert.Equal("instrument-7", body.GetProperty("InstrumentId").GetString());
        Assert.Equal("HardwareData", body.GetProperty("MessageType").GetString());
        var payloads = body.GetProperty("Payload").EnumerateArray().ToArray();
        Assert.Equal(new[] { "first", "second" }, payloads.Select(p => Encoding.UTF8.GetString(Gunzip(p.GetProperty("Payload").GetString()!))));
        Assert.Equal(messages[0].Id, payloads[0].GetProperty("Id").GetGuid());
    }

    [Fact]
    public async Task SendMessageAsync_SplitsABatchOverTheSizeLimit()
    {
        // Random bytes do not compress: one message fits in 1 kb (under 2048 bytes), two do not.
        var module = CreateModule(maxMessageSizeInKb: "1");
        await module.ConnectToCloudAsync();
        // Three 900-byte random payloads. Each must go out as its own cloud message: three files
        // with a single payload each, in input order.
        var messages = Enumerable.Range(0, 3).Select(_ => CreateMessage(RandomNumberGenerator.GetBytes(900))).ToArray();

        var results = await module.SendMessageAsync(messages);

        Assert.Equal(messages.Select(m => (m.Id, CoreStatus.Success)), results.Select(r => (r.Id, r.Status)));
        var sent = SentMessages();
        Assert.Equal(3, sent.Length);
        Assert.Equal(messages.Select(m => m.Id),
            sent.Select(s => Assert.Single(Body(s).GetProperty("Payload").EnumerateArray().ToArray()).GetProperty("Id").GetGuid()));

        // A message over the limit on its own fails; the rest of its batch is still sent.
        var tooLarge = CreateMessage(RandomNumberGenerator.GetBytes(3000));
        results = await module.SendMessageAsync(new[] { messages[0], tooLarge });
        // The 3000-byte payload alone is over the limit. It is reported Failed while messages[0]
        // in the same call still succeeds, with results kept in input order.
        Assert.Equal(new[] { (messages[0].Id, CoreStatus.Success), (tooLarge.Id, CoreStatus.Failed) }, results.Select(r => (r.Id, r.Status)));
    }

    [Fact]
    public async Task CloudToDeviceMessage_IsPublishedUnderItsMessageTypeAndCompleted_OneWithoutPayloadIsNot()
    {
        var module = CreateModule();
        var received = new ConcurrentQueue<object>();
        _bus.Subscribe("PropertyUpdate", payload => received.Enqueue(payload));
        await module.ConnectToCloudAsync();
        var inbox = Path.Combine(_hubFolder, "c2d", "inbox");
        // Each message is written under a .tmp name and then renamed, so the file appears as .json
        // only once it is complete.
        File.WriteAllText(Path.Combine(inbox, "a.tmp"), $"{{\"Id\":\"{Guid.NewGuid()}\",\"MessageType\":\"PropertyUpdate\"}}");
        File.Move(Path.Combine(inbox, "a.tmp"), Path.Combine(inbox, "a.json"));
        // Message a has no Payload and b does. Only b may be published and completed.
        File.WriteAllText(Path.Combine(inbox, "b.tmp"),
            $"{{\"Id\":\"{Guid.NewGuid()}\",\"MessageType\":\"PropertyUpdate\",\"Payload\":{{\"Value\":\"alias1\",\"LastUpdatedOn\":\"2025-01-01T00:00:00Z\"}}}}");
        File.Move(Path.Combine(inbox, "b.tmp"), Path.Combine(inbox, "b.json"));

        // The test waits for b's completed file. a's file must then be under delivered and never
        // under completed.
        await WaitUntilAsync(() => File.Exists(Path.Combine(_hubFolder, "c2d", "completed", "b.json")));

        // The single PropertyUpdate received is b's, shown by its alias value.
        Assert.Contains("alias1", Assert.Single(received).ToString());
        Assert.True(File.Exists(Path.Combine(_hubFolder, "c2d", "delivered", "a.json")));
        Assert.False(File.Exists(Path.Combine(_hubFolder, "c2d", "completed", "a.json")));
        await module.DisconnectFromCloudAsync();
    }

    [Fact]
    public async Task UploadFile_LandsInTheBlobFolderAndTheCompletionIsRecorded()
    {
        var module = CreateModule();
        await module.ConnectToCloudAsync();
        // The file sits in the per-host folder, so Dispose removes it.
        var file = Path.Combine(Path.GetDirectoryName(_hubFolder)!, "report.txt");
        File.WriteAllText(file, "file content");

        var result = await new Uploader(NullLogging.Factory, module).UploadFileAsync(file);

        // The result names the hub host, the "uploads" container path and the bare file name.
        Assert.Equal((Status.Uploaded, _host, "uploads", "report.txt"), (result.Status, result.Host, result.Path, result.Filename));
        Assert.Equal("file content", File.ReadAllText(Path.Combine(_hubFolder, "blobs", "uploads", "report.txt")));
        // Exactly one notification file is written, and it records the upload as successful.
        var completion = JsonDocument.Parse(File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(_hubFolder, "blobs", "notifications"))))).RootElement;
        Assert.True(completion.GetProperty("IsSuccess").GetBoolean());
    }

    [Fact]
    public async Task UploadFile_FailureGivesAFailedResultInsteadOfThrowing()
    {
        var module = CreateModule();
        var uploader = new Uploader(NullLogging.Factory, module);

        // Not connected: the hub gives no upload information.
        Assert.Equal(Status.Failed, (await uploader.UploadFileAsync("/no/such/file.txt")).Status);

        // Connected, but the file cannot be read: the hub is told that the upload failed.
        await module.ConnectToCloudAsync();
        // Once connected, an unreadable file still gives Failed, and a notification with IsSuccess
        // false is recorded.
        Assert.Equal(Status.Failed, (await uploader.UploadFileAsync(Path.Combine(_hubFolder, "missing.txt"))).Status);
        var completion = JsonDocument.Parse(File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(_hubFolder, "blobs", "notifications"))))).RootElement;
        Assert.False(completion.GetProperty("IsSuccess").GetBoolean());
    }
}
