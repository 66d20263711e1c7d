/*
 * Entry point for downloading and then installing an update package, with each step awaited on its
 * own and returning a boolean.
 */
using System.Threading.Tasks;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    public interface IRemoteUpdateService
    {
        Task<bool> DownloadPackageAsync(RemoteUpdatePackage package);

        Task<bool> InstallPackageAsync(RemoteUpdatePackage package);
    }
}
