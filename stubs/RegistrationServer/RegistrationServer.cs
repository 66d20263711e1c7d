// Stand-in for the cloud instrument registration endpoint (POST https://<CloudServicesHostname>/<RegistrationPath>),
// which cannot be had here. A small HTTPS server on 127.0.0.1 with a self-signed certificate: it takes the
// registration request of Core.Configuration's RegistrationHttpClient, checks the bearer token and the JSON fields
// (platform, serialNumber, instrumentSize), and answers {"connectionString": "..."} with an IoT hub
// connection string for the device "<platform>-<serialNumber>.<instrumentSize>", whose key is derived
// from the device id. No token or another token: 401; missing fields: 400.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.RegistrationServer;

public sealed class RegistrationServer : IAsyncDisposable
{
    public const string RegistrationPath = "organizationmanagement/api/instruments/register";

    private readonly WebApplication _app;
    private readonly string _hubHostName;
    private readonly string _acceptedToken;
    private readonly byte[] _hubKey = RandomNumberGenerator.GetBytes(32);

    private RegistrationServer(string hubHostName, string acceptedToken)
    {
        _hubHostName = hubHostName;
        _acceptedToken = acceptedToken;
        Certificate = CreateCertificate();
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(Certificate)));
        _app = builder.Build();
        _app.MapPost("/" + RegistrationPath, RegisterAsync);
    }

    /// <summary>The server certificate (self-signed, for 127.0.0.1 and localhost).</summary>
    public X509Certificate2 Certificate { get; }

    /// <summary>Host and port to use as CloudServicesHostname, e.g. "127.0.0.1:43125".</summary>
    public string Hostname => new Uri(_app.Urls.First()).Authority;

    /// <summary>Starts a server that accepts the given registration token and hands out connection strings for the given hub.</summary>
    public static async Task<RegistrationServer> StartAsync(string hubHostName, string acceptedToken)
    {
        var server = new RegistrationServer(hubHostName, acceptedToken);
        await server._app.StartAsync();
        return server;
    }

    private async Task<IResult> RegisterAsync(HttpRequest request)
    {
        var authorization = request.Headers.Authorization.ToString();
        if (!authorization.StartsWith("Bearer ", StringComparison.Ordinal) || authorization["Bearer ".Length..].Trim() != _acceptedToken)
        {
            return Results.Unauthorized();
        }

        JsonElement body;
        try
        {
            body = (await JsonDocument.ParseAsync(request.Body)).RootElement;
        }
        catch (JsonException)
        {
            return Results.BadRequest();
        }

        if (body.ValueKind != JsonValueKind.Object || !TryGetText(body, "platform", out var platform) || !TryGetText(body, "serialNumber", out var serialNumber) ||
            !body.TryGetProperty("instrumentSize", out var size) || !size.TryGetInt32(out var instrumentSize))
        {
            return Results.BadRequest();
        }

        var deviceId = $"{platform}-{serialNumber}.{instrumentSize}";
        var key = Convert.ToBase64String(HMACSHA256.HashData(_hubKey, Encoding.UTF8.GetBytes(deviceId)));
        return Results.Json(new { connectionString = $"HostName={_hubHostName};DeviceId={deviceId};SharedAccessKey={key}" });
    }

    private static bool TryGetText(JsonElement body, string name, out string text)
    {
        text = body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString()! : string.Empty;
        return !string.IsNullOrWhiteSpace(text);
    }

    private static X509Certificate2 CreateCertificate()
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
    }

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
        Certificate.Dispose();
    }
}
