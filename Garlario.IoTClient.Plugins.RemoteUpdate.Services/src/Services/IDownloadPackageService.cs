/*
 * Fetches an update package asynchronously and returns a boolean outcome.
 */
using System.Threading.Tasks;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    public interface IDownloadPackageService
    {
        Task<bool> DownloadAsync(RemoteUpdatePackage package);
    }
}
