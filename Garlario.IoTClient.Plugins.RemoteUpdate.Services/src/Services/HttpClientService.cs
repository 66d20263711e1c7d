using Microsoft.Extensions.Configuration;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    /// <summary>
    /// Downloads from the package server of setting RemoteUpdate:PackageServerUri (relative URIs are resolved against it).
    /// </summary>
    public class HttpClientService : IHttpClientService
    {
        private readonly HttpClient _httpClient;

        public HttpClientService(IConfiguration configuration)
        {
            var packageServer = configuration["RemoteUpdate:PackageServerUri"];
            _httpClient = new HttpClient { BaseAddress = packageServer is null ? null : new Uri(packageServer) };
        }

        /// <summary>
        /// Throws <see cref="HttpRequestException"/> when the server does not answer with success.
        /// </summary>
        public async Task<Stream> DownloadStreamAsync(Uri uri)
        {
            var response = await _httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }
    }
}
