/*
 * Drives the configuration gRPC service end to end against a fresh ConfigurationClient. Each test
 * checks the reply, what was stored in SQLite, what reached the configuration root, and which bus
 * topics were published. The connection-status stream is ended by a StatusWriter, which cancels
 * the call after a set number of writes.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Grpc.Core;
using Garlario.IoTClient.Core.Dal.Repositories;
using Garlario.IoTClient.Core.Domain;
using Garlario.IoTClient.ReportingModule.Contracts;
using Api = CoreConfiguration;

namespace Garlario.IoTClient.Configuration.Tests;

public sealed class ConfigurationTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance per test, so every test gets its own database file and bus.
    /// </summary>
    private readonly ConfigurationClient _client = new();

    public void Dispose() => _client.Dispose();

    private static Api.ConfigurationRequest Request(string alias, string proxyHost = "proxy", string proxyPort = "8080", string password = "secret") =>
        new() { Alias = alias, ProxyHost = proxyHost, ProxyPort = proxyPort, ProxyUsername = "user", ProxyPassword = password };

    /// <summary>
    /// Uppercase hex of the SHA-256 of the UTF-8 text. This is the form in which the service
    /// returns the proxy password.
    /// </summary>
    private static string Hash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));

    [Fact]
    public async Task GetConfigurationsReturnsTheStoredConfigurationWithTheProxyPasswordHashed()
    {
        // Every gRPC call in these tests passes a null call context.
        await _client.Grpc.SaveRegistrationData(new Api.RegistrationData { Platform = "Fluent", SerialNumber = "SN-1", Size = 2 }, null!);
        await _client.Grpc.SetConfigurations(Request("Lab 1"), null!);

        var response = await _client.Grpc.GetConfigurations(new Api.Empty(), null!);

        Assert.Equal(("Lab 1", "Fluent", "SN-1", 2), (response.Alias, response.Platform, response.SerialNumber, response.Size));
        Assert.Equal(("proxy", "8080", "user"), (response.ProxyHost, response.ProxyPort, response.ProxyUsername));
        // The reply carries the hash of the password, not the password itself.
        Assert.Equal(Hash("secret"), response.ProxyPassword);
        // msi.dll stand-in: no installed product, so no version.
        Assert.Equal(string.Empty, response.IotClientVersion);
    }

    [Fact]
    public async Task SetConfigurationsSavesRefreshesAndPublishesReconnectAndAlias()
    {
        var response = await _client.Grpc.SetConfigurations(Request("Lab 1"), null!);

        Assert.Equal(Api.SaveStatus.Ok, response.Status);
        using (var context = _client.NewContext())
        {
            var stored = context.Configurations.Single();
            // In the database the password is stored as sent, not hashed.
            Assert.Equal(("Lab 1", "proxy", "secret"), (stored.Alias, stored.ProxyHost, stored.ProxyPassword));
        }

        Assert.Equal("8080", _client.Configuration["IoTClient:Configuration:ProxyPort"]);
        // Saving publishes the alias update first and the reconnect request second.
        Assert.Equal(["ReportingMessage", "ReconnectToCloud"], _client.Published.Select(p => p.Topic));
        var message = Assert.IsType<ReportingMessage>(_client.Published[0].Message);
        Assert.Equal((MessageType.UpdateInstrumentConfiguration, ContentType.Json), (message.MessageType, message.ContentType));
        // The reporting payload is JSON for a PropertyUpdate of type "Alias" with the new value.
        var update = JsonSerializer.Deserialize<PropertyUpdate>(message.Payload)!;
        Assert.Equal(("Alias", "Lab 1"), (update.Type, update.Value));

        // The UI sends back the hashed password it was given: the stored one stays, and nothing changed.
        _client.Published.Clear();
        Assert.Equal(Api.SaveStatus.Ok, (await _client.Grpc.SetConfigurations(Request("Lab 1", password: Hash("secret")), null!)).Status);
        Assert.Empty(_client.Published);
        Assert.Equal("secret", _client.Configuration["IoTClient:Configuration:ProxyPassword"]);
    }

    [Theory]
    [InlineData("", "8080", false, "InvalidProxyConfig")]
    [InlineData("proxy", "80a", false, "InvalidProxyConfig")]
    [InlineData("proxy", "", false, "InvalidProxyConfig")]
    [InlineData("", "", true, "InvalidCertificate")]
    public async Task SetConfigurationsRefusesAnInvalidProxyOrCertificate(string proxyHost, string proxyPort, bool notACertificate, string error)
    {
        var request = Request("Lab 1", proxyHost, proxyPort);
        // The certificate path points at the SQLite database file, which is not a certificate.
        if (notACertificate)
        {
            request.CustomCertificatePath = _client.DatabaseFile;
        }

        var response = await _client.Grpc.SetConfigurations(request, null!);

        // Each case returns Error with its reason. Nothing is stored and nothing is published.
        Assert.Equal((Api.SaveStatus.Error, error), (response.Status, response.Error));
        Assert.Empty(_client.NewContext().Configurations);
        Assert.Empty(_client.Published);
    }

    [Fact]
    public async Task SaveRegistrationDataStoresTheInstrumentAndUnregistersWhenItChanges()
    {
        var data = new Api.RegistrationData { Platform = "Fluent", SerialNumber = "SN-1", Size = 2 };
        Assert.Equal(Api.SaveStatus.Ok, (await _client.Grpc.SaveRegistrationData(data, null!)).Status);
        // The DeviceId Fluent-SN-1.2 is made of platform, serial number and size as saved above:
        // "Fluent" + "-" + "SN-1" + "." + "2".
        await _client.Service.SaveConnectionStringAsync("HostName=hub;DeviceId=Fluent-SN-1.2;SharedAccessKey=a2V5");

        // Saving the same data again, now that a matching connection string exists, marks the
        // client as registered and sets the instrument id from it.
        await _client.Grpc.SaveRegistrationData(data, null!);
        Assert.True(_client.Service.IoTClientIsRegistered);
        Assert.Equal("Fluent-SN-1.2", _client.Configuration["IoTClient:Configuration:InstrumentId"]);

        // A different size (4 instead of 2) unregisters the client, stores the new size and sets
        // HasRegistered to "False".
        await _client.Grpc.SaveRegistrationData(new Api.RegistrationData { Platform = "Fluent", SerialNumber = "SN-1", Size = 4 }, null!);
        Assert.False(_client.Service.IoTClientIsRegistered);
        Assert.Equal(4, _client.NewContext().Configurations.Single().InstrumentSize);
        Assert.Equal("False", _client.Configuration["IoTClient:Configuration:HasRegistered"]);
    }

    [Fact]
    public async Task GetConnectionStatusStreamsTheRegisteredCloudAndInternetFlags()
    {
        await _client.Grpc.SaveRegistrationData(new Api.RegistrationData { Platform = "Fluent", SerialNumber = "SN-1.2", Size = 2 }, null!);
        using var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        // The writer ends the stream after two status messages.
        var writer = new StatusWriter(cancellation, 2);
        var stream = _client.Grpc.GetConnectionStatus(new Api.Empty(), writer, new CallContext(cancellation.Token));
        // The test waits for the first message before storing the connection string, so that
        // message still shows the client as unregistered.
        await writer.FirstWritten.Task;

        // Register stores the connection string in its own scope; the open stream's next round shows it.
        await using (var registerScope = _client.NewContext())
        {
            await new ConfigurationRepository(registerScope, NullLogging.Factory).SaveConnectionStringAsync("HostName=hub;DeviceId=Fluent-SN-1.2;SharedAccessKey=a2V5");
        }

        // The stream ends by cancellation once the second message is written.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => stream);
        Assert.Equal([(false, false, false), (true, false, false)], writer.Messages.Select(m => (m.IsRegistered, m.IsConnectedToGarlarioCloud, m.IsConnectedToInternet)));

        _client.Bus.Publish("CloudConnectionStatus", CloudConnectionStatus.Connected);
        // After Connected, both the cloud flag and the internet flag read true.
        Assert.Equal((true, true, true), await FirstStatus());

        _client.Bus.Publish("CloudConnectionStatus", CloudConnectionStatus.Disconnected_Retrying);
        // After Disconnected_Retrying, both flags read false while registration stays true.
        Assert.Equal((true, false, false), await FirstStatus());
    }

    /// <summary>
    /// Opens a new stream, takes its first message and returns the three flags.
    /// </summary>
    private async Task<(bool, bool, bool)> FirstStatus()
    {
        using var cancellation = new CancellationTokenSource();
        var writer = new StatusWriter(cancellation, 1);
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => _client.Grpc.GetConnectionStatus(new Api.Empty(), writer, new CallContext(cancellation.Token)));
        var status = writer.Messages[0];
        return (status.IsRegistered, status.IsConnectedToGarlarioCloud, status.IsConnectedToInternet);
    }

    [Fact]
    public async Task ShutdownIoTClientPublishesTheShutdownTopic()
    {
        await _client.Grpc.ShutdownIoTClient(new Api.Empty(), null!);

        // The only message published is on the ShutdownIoTClient topic.
        Assert.Equal("ShutdownIoTClient", Assert.Single(_client.Published).Topic);
    }

    /// <summary>Keeps the first <paramref name="count"/> statuses and then ends the call, as a client closing the stream.</summary>
    private sealed class StatusWriter(CancellationTokenSource cancellation, int count) : IServerStreamWriter<Api.ConnectionStatusMessage>
    {
        public readonly List<Api.ConnectionStatusMessage> Messages = new();
        /// <summary>
        /// Continuations run asynchronously, so the test awaiting this does not resume inside
        /// WriteAsync.
        /// </summary>
        public readonly TaskCompletionSource FirstWritten = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public WriteOptions? WriteOptions { get; set; }

        public Task WriteAsync(Api.ConnectionStatusMessage message)
        {
            Messages.Add(message);
            // TrySetResult is used because the writer is called for every message, and only the
            // first call can complete the task.
            FirstWritten.TrySetResult();
            // Cancel runs only when the count is reached exactly, once per writer.
            if (Messages.Count == count)
            {
                cancellation.Cancel();
            }

            return Task.CompletedTask;
        }
    }
}
