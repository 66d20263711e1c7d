/*
 * Fetches a package through IHttpClientService and streams it into a file in the shared download
 * folder. It returns false on HTTP, IO or invalid-operation failures and lets any other exception
 * propagate.
 */
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    /// <summary>
    /// Saves the package's file into the download folder and sets its FilePath.
    /// </summary>
    public class DownloadPackageService : IDownloadPackageService
    {
        private readonly IHttpClientService _httpClientService;
        private readonly IDownloadPath _downloadPath;
        private readonly ILoggingChannel _loggingChannel;

        public DownloadPackageService(IHttpClientService httpClientService, IDownloadPath downloadPath, ILoggingChannelFactory channelFactory)
        {
            _httpClientService = httpClientService;
            _downloadPath = downloadPath;
            _loggingChannel = channelFactory.CreateChannel(typeof(DownloadPackageService));
        }

        public async Task<bool> DownloadAsync(RemoteUpdatePackage package)
        {
            // A missing Uri becomes an empty relative URI instead of failing here.
            var uri = new Uri(package.Uri ?? string.Empty, UriKind.RelativeOrAbsolute);
            // Only the last path segment names the file: a relative Uri such as
            // packages/Client.msi gives Client.msi, and an absolute one uses its LocalPath, so
            // again only its last segment is kept.
            var filePath = Path.Combine(_downloadPath.Path, Path.GetFileName(uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString));
            try
            {
                await using var source = await _httpClientService.DownloadStreamAsync(uri);
                // The folder is created only after the server has answered with success.
                Directory.CreateDirectory(_downloadPath.Path);
                // The inner block closes the file before FilePath is set, so the path is only
                // published once the copy is complete.
                await using (var target = File.Create(filePath))
                {
                    await source.CopyToAsync(target);
                }

                package.FilePath = filePath;
                return true;
            }
            catch (Exception exception) when (exception is HttpRequestException or IOException or InvalidOperationException)
            {
                _loggingChannel.LogException(() => $"Download of remote update package {package.Id} from '{uri}' failed", exception);
                return false;
            }
        }
    }
}
