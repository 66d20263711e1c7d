/*
 * Resolves the remote update download folder from configuration, once, at construction.
 */
using Microsoft.Extensions.Configuration;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain
{
    /// <summary>
    /// The folder of setting RemoteUpdate:DownloadPath, else ProgramData\Garlario\IoT-Client\RemoteUpdate.
    /// </summary>
    public class DownloadPath : IDownloadPath
    {
        public DownloadPath(IConfiguration configuration)
        {
            // The default applies only when the setting is absent; CommonApplicationData is the
            // machine-wide ProgramData folder on Windows.
            Path = configuration["RemoteUpdate:DownloadPath"] ?? System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT-Client", "RemoteUpdate");
        }

        public string Path { get; }
    }
}
