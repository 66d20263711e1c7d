/*
 * Posts a JSON registration body with a bearer token to an HTTPS endpoint built from
 * configuration.
 */
using Microsoft.Extensions.Configuration;

namespace Garlario.IoTClient.Core.Configuration.Services;

public class RegistrationHttpClient : IRegistrationHttpClient
{
    private readonly Uri _baseUri;
    private readonly string _registrationPath;

    public RegistrationHttpClient(IConfiguration configuration)
    {
        // Both values are read once at construction, and the path is resolved relative to the
        // HTTPS base address on each post.
        var cloudServicesHostname = configuration.GetValue<string>("CloudServicesHostname");
        _registrationPath = configuration.GetValue<string>("RegistrationPath");
        _baseUri = new Uri($"https://{cloudServicesHostname}");
    }

    public async Task<HttpResponseMessage> PostAsync(HttpClient client, string token, string content)
    {
        var requestContent = new StringContent(content, System.Text.Encoding.UTF8, "application/json");
        // The base address and authorization are set on the caller's client, so every client
        // passed in is reconfigured; an HttpClient accepts a new base address only before it sends
        // its first request.
        client.BaseAddress = _baseUri;
        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

        return await client.PostAsync(_registrationPath, requestContent);
    }
}
