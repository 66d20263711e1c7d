/*
 * Tests the reporting path piece by piece. The gRPC Report service and the bus subscription store
 * messages through a SQLite-backed ReportingModuleService. The background pump reads stored
 * messages by priority, hands them to a sender, and removes the accepted ones.
 * ReportingMessageHandler sends messages to the cloud module, uploading file content first. Each
 * test instance gets its own temporary folder and migrated database. Nested fakes stand in for the
 * collaborators: gRPC stream reader and writer, a sender that accepts one id, a cloud module that
 * accepts everything, and an uploader that throws or fails a set number of times.
 */
using System.Text;
using Grpc.Core;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Azure.Devices.Client.Transport;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.IoTClient.Core.Contracts.FileUploader;
using Garlario.IoTClient.Core.IoTHubClient;
using Garlario.IoTClient.Core.MessageHandler;
using Garlario.IoTClient.Core.Reporting;
using Garlario.IoTClient.Core.Reporting.GrpcServices;
using Garlario.IoTClient.InternalReportingModule.Dal;
using Garlario.IoTClient.InternalReportingModule.Interfaces;
using Garlario.IoTClient.InternalReportingModule.Services;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.ReportingModuleBase.Dal;
using Garlario.IoTClient.ReportingModuleBase.Services;
using Garlario.MAP.Contracts.Services.Logging;
using CoreContracts = Garlario.IoTClient.Core.Contracts;

namespace Garlario.IoTClient.Reporting.Tests;

public sealed class ReportingTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("reporting-tests").FullName;
    /// <summary>
    /// The root provider; ReportingDbContext is scoped, so every direct database access below opens
    /// its own scope.
    /// </summary>
    private readonly ServiceProvider _services;

    public ReportingTests()
    {
        // Registered as the host's AddDatabase/AddServices do, on a temporary SQLite file, migrated as at startup.
        var services = new ServiceCollection();
        services.AddSingleton<ILoggingChannelFactory>(NullLogging.Factory);
        // One database file per test instance, inside _folder, so tests never share stored
        // messages.
        services.AddDbContext<ReportingDbContext>(o => o.UseSqlite("Data Source=" + Path.Combine(_folder, "reporting.db")));
        services.AddTransient<IReportingRepository, ReportingRepository>();
        services.AddSingleton<IReporting, ReportingModuleService>();
        _services = services.BuildServiceProvider();
        using var scope = _services.CreateScope();
        // The schema is created here, before any test reports or reads messages.
        scope.ServiceProvider.GetRequiredService<ReportingDbContext>().Database.Migrate();
    }

    public void Dispose()
    {
        _services.Dispose();
        // Pooled SQLite connections can keep reporting.db open, which would make the delete below
        // fail.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// The payload is stored as UTF-8 bytes with payload type "Signal" and version 1; the file
    /// tests pass a file path as the payload.
    /// </summary>
    private static ReportingMessage Message(Priority priority, ContentType contentType = ContentType.Json, string payload = "{}", DateTimeOffset? time = null) =>
        new(Guid.NewGuid(), MessageType.Signal, contentType, priority, time ?? DateTimeOffset.UtcNow,
            new ReportingPayload(Encoding.UTF8.GetBytes(payload), "Signal", 1));

    private List<Guid> StoredIds()
    {
        using var scope = _services.CreateScope();
        // A fresh scope and context for each call, so the result reflects what is in the database
        // rather than entities already tracked elsewhere.
        return scope.ServiceProvider.GetRequiredService<ReportingDbContext>().ReportingMessages.Select(m => m.Id).ToList();
    }

    [Fact]
    public async Task Report_over_grpc_answers_each_message()
    {
        var service = new ReportingGrpcService(_services.GetRequiredService<IReporting>(), NullLogging.Factory);
        var id = Guid.NewGuid().ToString();
        CoreReporting.ReportingMessage Grpc(string messageId) => new()
        {
            Id = messageId, MessageType = CoreReporting.MessageType.Signal, ContentType = CoreReporting.ContentType.Json,
            Priority = CoreReporting.Priority.Low, Timestamp = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTimeOffset(DateTimeOffset.UtcNow),
            Payload = Google.Protobuf.ByteString.CopyFromUtf8("{}"), PayloadType = "Signal", PayloadVersion = 1
        };
        var writer = new Writer();

        // The three messages are a valid one, one whose id is not a GUID, and a repeat of the
        // first id; no ServerCallContext is supplied.
        await service.Report(new Reader(Grpc(id), Grpc("not-a-guid"), Grpc(id)), writer, null!);

        // The results arrive in input order: the first is stored, the bad id fails, and the repeat
        // is reported as a duplicate without being stored again.
        Assert.Equal(new[] { CoreReporting.ReportingStatus.Completed, CoreReporting.ReportingStatus.Failed, CoreReporting.ReportingStatus.DuplicateMessage },
            writer.Results.Select(r => r.Status));
        Assert.Equal(new[] { id, "not-a-guid", id }, writer.Results.Select(r => r.Id));
        var stored = Assert.Single(StoredIds());
        Assert.Equal(id, stored.ToString());
    }

    [Fact]
    public void Message_published_on_the_bus_is_stored()
    {
        // The true argument lets Activator use a non-public parameterless constructor of the bus.
        var bus = (IMessageBus)Activator.CreateInstance(
            Type.GetType("Garlario.IoTClient.Core.MessageBus.MessageBus, Garlario.IoTClient.Core.MessageBus")!, true)!;
        // The instance is discarded, yet the message below is stored, so the constructor's
        // subscription to the bus is what does the work.
        _ = new CoreReportingService(bus, _services.GetRequiredService<IReporting>());
        var message = Message(Priority.Low);

        bus.Publish("ReportingMessage", message);

        // The check follows Publish with no wait, so this test needs delivery and storing to
        // finish within Publish.
        Assert.Equal(new[] { message.Id }, StoredIds());
    }

    [Fact]
    public async Task Pump_sends_highest_priority_group_removes_sent_keeps_failed()
    {
        var reporting = _services.GetRequiredService<IReporting>();
        // Two High messages and one Low; the Low one must not travel in the same batch as the High
        // ones.
        ReportingMessage low = Message(Priority.Low), sent = Message(Priority.High), failed = Message(Priority.High);
        foreach (var m in new[] { low, sent, failed })
        {
            reporting.Report(m);
        }

        // Only sent.Id is answered Success; every other message in a batch is answered Failed.
        var sender = new Sender(sent.Id);
        var pump = new QueryBackgroundServiceForIoTClient(NullLogging.Factory, new SemaphoreSlimWrapperFactory(), _services, sender);
        var hosted = new QueryBackgroundHostedService(pump);
        await hosted.StartAsync(CancellationToken.None);
        // A second batch can start only after the first has been handled, which makes the database
        // state below settled; the wait is capped at 30 s.
        await sender.SecondBatch.Task.WaitAsync(TimeSpan.FromSeconds(30));
        await hosted.StopAsync(CancellationToken.None);

        // The first batch is the High group alone, in any order.
        Assert.Equal(new[] { sent.Id, failed.Id }.Order(), sender.Batches[0].Select(m => m.Id).Order());
        // The accepted message is deleted, while the failed one stays for a later try alongside
        // the untouched Low message.
        Assert.Equal(new[] { low.Id, failed.Id }.Order(), StoredIds().Order());
    }

    [Fact]
    public async Task Pump_survives_a_failing_send_and_sends_again()
    {
        var message = Message(Priority.High);
        _services.GetRequiredService<IReporting>().Report(message);
        // The first send throws, so the pump must catch the error and try the same message again.
        var sender = new Sender(message.Id) { ThrowFirst = true };
        var pump = new QueryBackgroundServiceForIoTClient(NullLogging.Factory, new SemaphoreSlimWrapperFactory(), _services, sender);

        // The pump runs directly here, without the hosted-service wrapper, and stops through
        // StopFetchingData.
        var running = pump.StartFetchingDataAsync(new CancellationTokenSource());
        await sender.SecondBatch.Task.WaitAsync(TimeSpan.FromSeconds(30));
        // Polls up to 300 times at 100 ms, about 30 s, until the resent message has been accepted
        // and deleted.
        for (var i = 0; i < 300 && StoredIds().Count > 0; i++)
        {
            await Task.Delay(100);
        }

        pump.StopFetchingData();
        await running.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Empty(StoredIds());
    }

    private ReportingMessageHandler Handler(Hub hub, Uploader uploader) =>
        new(NullLogging.Factory, hub, uploader, new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ReportingMessage:DelayProcessRetryFailedMessages"] = "1",
            ["ReportingMessage:DaysThresholdToPurgeRetryFailedMessages"] = "1"
        }).Build());

    [Fact]
    public async Task Handler_sends_non_file_content_to_the_cloud_module()
    {
        var hub = new Hub();
        using var handler = Handler(hub, new Uploader());
        var message = Message(Priority.Low, ContentType.Json);

        var results = (await handler.SendMessagesAsync(new[] { message })).ToList();

        // One batch holding one message: JSON content goes straight to the cloud module with no
        // upload.
        Assert.Equal(message.Id, Assert.Single(Assert.Single(hub.Sent)).Id);
        Assert.Equal(ReportingStatus.Success, Assert.Single(results).Status);
    }

    [Fact]
    public async Task Handler_uploads_file_and_sends_file_uploaded_notice()
    {
        var hub = new Hub();
        // The first upload throws; the pending loop goes on and uploads the file again.
        var uploader = new Uploader { ThrowsLeft = 1 };
        using var handler = Handler(hub, uploader);
        var file = Path.Combine(_folder, "data.xml");
        File.WriteAllText(file, "<data/>");
        // For File content the payload is the path of the file to upload.
        var message = Message(Priority.Low, ContentType.File, file);

        var results = await FileResults(handler, message);

        // The same path is tried twice: once when it throws, once when it succeeds.
        Assert.Equal(new[] { file, file }, uploader.Paths);
        var notice = hub.Sent.SelectMany(b => b).Single(m => m.Id == message.Id);
        // The notice carries the uploader's host, container and blob names as JSON under the
        // original message id.
        Assert.Equal("{\"BlobName\":\"blob\",\"ContainerName\":\"container\",\"HostName\":\"host\"}", Encoding.UTF8.GetString(notice.Payload));
        Assert.Equal(ReportingStatus.Success, Assert.Single(results).Status);
    }

    [Fact]
    public async Task Handler_retries_failed_upload_and_purges_old_failed_message()
    {
        var hub = new Hub();
        // FailuresLeft returns a Failed result instead of throwing, which exercises the retry of
        // failed uploads.
        var uploader = new Uploader { FailuresLeft = 1 };
        using var handler = Handler(hub, uploader);
        var file = Path.Combine(_folder, "retry.xml");
        File.WriteAllText(file, "<data/>");
        // Encrypted content is uploaded like a file, as the Paths check below shows.
        var retried = Message(Priority.Low, ContentType.Encrypted, file);
        // Points at a file that does not exist and is dated two days back, so it is past the purge
        // threshold.
        var old = Message(Priority.Low, ContentType.File, Path.Combine(_folder, "missing.xml"), DateTimeOffset.Now.AddDays(-2));

        var results = await FileResults(handler, retried, old);

        // Only the retried file reaches the uploader; the old message's path is never uploaded.
        Assert.Equal(new[] { file, file }, uploader.Paths);
        Assert.Equal(new[] { old.Id, retried.Id }.Order(), results.Select(r => r.Id).Order());
        // The purged message is still reported as Success, even though nothing is sent for it.
        Assert.All(results, r => Assert.Equal(ReportingStatus.Success, r.Status));
        Assert.DoesNotContain(hub.Sent.SelectMany(b => b), m => m.Id == old.Id);
    }

    /// <summary>Hands the file messages over once, then polls with text messages until each has a result.</summary>
    private static async Task<List<ReportResult>> FileResults(ReportingMessageHandler handler, params ReportingMessage[] files)
    {
        var ids = files.Select(f => f.Id).ToList();
        // The first call may already return some of the file results.
        var results = (await handler.SendMessagesAsync(files)).ToList();
        // At most 300 polls of 100 ms. Each poll keeps only results for the file ids, so the
        // filler messages' own results are not counted.
        for (var i = 0; i < 300 && results.Count < ids.Count; i++)
        {
            await Task.Delay(100);
            results.AddRange((await handler.SendMessagesAsync(new[] { Message(Priority.Low) })).Where(r => ids.Contains(r.Id)));
        }

        // After a timeout this can hold fewer results than files, and the callers' asserts then
        // fail.
        return results;
    }

    private sealed class Reader(params CoreReporting.ReportingMessage[] messages) : IAsyncStreamReader<CoreReporting.ReportingMessage>
    {
        /// <summary>
        /// Starts at -1 so the first MoveNext lands on index 0.
        /// </summary>
        private int _index = -1;
        public CoreReporting.ReportingMessage Current => messages[_index];
        /// <summary>
        /// Past the end, MoveNext answers false rather than throwing.
        /// </summary>
        public Task<bool> MoveNext(CancellationToken cancellationToken) => Task.FromResult(++_index < messages.Length);
    }

    private sealed class Writer : IServerStreamWriter<CoreReporting.ReportingResult>
    {
        public List<CoreReporting.ReportingResult> Results { get; } = new();
        public WriteOptions? WriteOptions { get; set; }
        public Task WriteAsync(CoreReporting.ReportingResult message)
        {
            Results.Add(message);
            return Task.CompletedTask;
        }
    }

    private sealed class Sender(Guid accepted) : IMessagesSender
    {
        public List<IReadOnlyList<ReportingMessage>> Batches { get; } = new();
        /// <summary>
        /// RunContinuationsAsynchronously keeps the test's continuation from running inline inside
        /// the pump's call to SetResult.
        /// </summary>
        public TaskCompletionSource SecondBatch { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public bool ThrowFirst { get; init; }

        public Task<IEnumerable<ReportResult>> SendMessagesAsync(IReadOnlyList<ReportingMessage> messages)
        {
            Batches.Add(messages);
            // Signals on exactly the second call, before the throw check, so the signal fires even
            // when the first call threw.
            if (Batches.Count == 2)
            {
                SecondBatch.SetResult();
            }

            if (ThrowFirst && Batches.Count == 1)
            {
                throw new ArgumentException("The batch cannot be sent.");
            }

            // Example: for a batch of {sent, failed}, the results are Success for sent and Failed
            // for failed.
            return Task.FromResult(messages.Select(m => new ReportResult(m.Id, m.Id == accepted ? ReportingStatus.Success : ReportingStatus.Failed)));
        }
    }

    /// <summary>Cloud module that accepts every message it is given.</summary>
    private sealed class Hub : IIoTHubModule
    {
        public List<IList<ReportingMessage>> Sent { get; } = new();
        public Task<bool> ConnectToCloudAsync() => Task.FromResult(true);
        public Task<bool> DisconnectFromCloudAsync() => Task.FromResult(true);
        public Task<FileUploadSasUriResponse> GetFileUploadInformationAsync(string nameOfFileToUpload) => throw new NotSupportedException();
        public Task CompleteFileUploadAsync(FileUploadCompletionNotification notification) => throw new NotSupportedException();

        public Task<IList<CoreContracts.ReportResult>> SendMessageAsync(IList<ReportingMessage> messagesToSend)
        {
            // Guarded by a lock because sends from the handler can overlap.
            lock (Sent)
            {
                Sent.Add(messagesToSend);
            }

            return Task.FromResult<IList<CoreContracts.ReportResult>>(messagesToSend.Select(m => new CoreContracts.ReportResult(m.Id, CoreContracts.ReportingStatus.Success)).ToList());
        }
    }

    private sealed class Uploader : IFileUploader
    {
        public int FailuresLeft { get; set; }
        public int ThrowsLeft { get; set; }
        public List<string> Paths { get; } = new();

        public Task<FileUploaderResult> UploadFileAsync(string pathOfFileToUpload)
        {
            Paths.Add(pathOfFileToUpload);
            // Post-decrement means ThrowsLeft = 1 throws on the first call only; the counter then
            // goes to 0 and below, and no further calls throw.
            if (ThrowsLeft-- > 0)
            {
                throw new IOException("The blob storage cannot be reached.");
            }

            // The same countdown applies to FailuresLeft; a failed result carries empty host,
            // container and blob names.
            return Task.FromResult(FailuresLeft-- > 0
                ? new FileUploaderResult(Garlario.IoTClient.Core.Contracts.FileUploader.Status.Failed, "", "", "")
                : new FileUploaderResult(Garlario.IoTClient.Core.Contracts.FileUploader.Status.Success, "host", "container", "blob"));
        }
    }
}
