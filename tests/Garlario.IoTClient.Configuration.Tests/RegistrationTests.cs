/*
 * Runs device registration against a local registration server through the client's gRPC services
 * and checks what is stored and announced. TrustedRegistrationServer is shared by the whole class
 * as an xUnit class fixture. It starts the server with a fixed token, exports the server's
 * certificate to a temporary .cer file for the client's custom certificate setting, and adds that
 * certificate to the current user's Root store until disposal. Each test builds its own
 * ConfigurationClient aimed at the server's host name. Register first saves platform, serial
 * number and size, then sends the token.
 */
using System.Security.Cryptography.X509Certificates;
using Stubs.RegistrationServer;
using Api = CoreConfiguration;

namespace Garlario.IoTClient.Configuration.Tests;

/// <summary>
/// The registration endpoint stand-in on 127.0.0.1. Its self-signed certificate is trusted through the .NET CurrentUser
/// Root store for the run (the code's certificate checks stay as they are) and removed afterwards.
/// </summary>
public sealed class TrustedRegistrationServer : IAsyncLifetime
{
    /// <summary>
    /// The only token the server accepts; the theory below expects any other token to be refused.
    /// </summary>
    public const string Token = "registration-token";

    public RegistrationServer Server { get; private set; } = null!;

    /// <summary>
    /// A GUID in the name keeps each fixture's file separate in the shared temp folder.
    /// </summary>
    public string CertificateFile { get; } = Path.Combine(Path.GetTempPath(), $"registration-{Guid.NewGuid():N}.cer");

    public async Task InitializeAsync()
    {
        Server = await RegistrationServer.StartAsync("hub.example", Token);
        await File.WriteAllBytesAsync(CertificateFile, Server.Certificate.Export(X509ContentType.Cert));
        // The certificate is loaded from RawData, which carries no private key, so only the public
        // certificate enters the Root store.
        ChangeRoot(store => store.Add(X509CertificateLoader.LoadCertificate(Server.Certificate.RawData)));
    }

    public async Task DisposeAsync()
    {
        // Runs before the server is disposed, because Server.Certificate is still read here. A
        // certificate loaded from the same bytes matches the one added in InitializeAsync.
        ChangeRoot(store => store.Remove(X509CertificateLoader.LoadCertificate(Server.Certificate.RawData)));
        File.Delete(CertificateFile);
        await Server.DisposeAsync();
    }

    private static void ChangeRoot(Action<X509Store> change)
    {
        // The store is opened read-write for each single change and closed again on dispose.
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        change(store);
    }
}

public sealed class RegistrationTests(TrustedRegistrationServer cloud) : IClassFixture<TrustedRegistrationServer>, IDisposable
{
    private readonly ConfigurationClient _client = new(cloud.Server.Hostname);

    public void Dispose() => _client.Dispose();

    private async Task<Api.RegistrationResponse> Register(string token, string serialNumber = "SN-1")
    {
        // Platform, serial number and size are what the device id in the expected connection
        // string is built from.
        await _client.Grpc.SaveRegistrationData(new Api.RegistrationData { Platform = "Fluent", SerialNumber = serialNumber, Size = 2 }, null!);
        return await _client.Registration.Register(new Api.RegistrationPayload { Token = token }, null!);
    }

    [Fact]
    public async Task RegisterStoresTheConnectionStringTheCloudAnswersAndAnnouncesIt()
    {
        // The custom certificate is taken the way the UI sets it.
        var saved = await _client.Grpc.SetConfigurations(new Api.ConfigurationRequest { CustomCertificatePath = cloud.CertificateFile }, null!);
        Assert.Equal(Api.SaveStatus.Ok, saved.Status);

        var response = await Register(TrustedRegistrationServer.Token);

        Assert.Equal(Api.ResponseStatus.Ok, response.Status);
        Assert.True(_client.Service.IoTClientIsRegistered);
        var connectionString = _client.Service.GetConfiguration().ConnectionString!;
        // The DeviceId joins platform, serial number and size, so serial SN-1 with size 2 ends in
        // -SN-1.2. The shared access key differs on each run, so only the prefix is compared.
        Assert.StartsWith("HostName=hub.example;DeviceId=Fluent-SN-1.2;SharedAccessKey=", connectionString);
        // The same string must reach both the configuration under this key and the
        // AuthenticationCloudRefresh topic as the bare message.
        Assert.Equal(connectionString, _client.Configuration["IoTClient:Configuration:ConnectionString"]);
        Assert.Equal(connectionString, _client.Published.Single(p => p.Topic == "AuthenticationCloudRefresh").Message);

        // Another instrument unregisters the client and registers under its own device.
        Assert.Equal(Api.ResponseStatus.Ok, (await Register(TrustedRegistrationServer.Token, "SN-2")).Status);
        // Registering again with serial SN-2 replaces the device id in the stored connection
        // string.
        Assert.Contains("DeviceId=Fluent-SN-2.2;", _client.Service.GetConfiguration().ConnectionString);
    }

    [Theory]
    [InlineData("another-token", "Registration failed")]
    [InlineData(" ", "Registration token cannot be null or empty.")]
    public async Task ARefusedOrMissingTokenLeavesTheClientUnregistered(string token, string error)
    {
        var response = await Register(token);

        Assert.Equal((Api.ResponseStatus.Error, error), (response.Status, response.Error));
        Assert.False(_client.Service.IoTClientIsRegistered);
        // A failed registration must not announce anything on the refresh topic.
        Assert.DoesNotContain(_client.Published, p => p.Topic == "AuthenticationCloudRefresh");
    }

    [Fact]
    public async Task RegisterNeedsTheInstrumentData()
    {
        // SaveRegistrationData is skipped, so even the valid token yields the generic failure.
        var response = await _client.Registration.Register(new Api.RegistrationPayload { Token = TrustedRegistrationServer.Token }, null!);

        Assert.Equal((Api.ResponseStatus.Error, "Registration failed"), (response.Status, response.Error));
    }
}
