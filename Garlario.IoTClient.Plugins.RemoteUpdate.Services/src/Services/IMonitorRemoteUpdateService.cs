/*
 * Tracks the current update package, exposing it, a readiness flag, and calls to read or replace
 * it.
 */
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    public interface IMonitorRemoteUpdateService
    {
        bool IsPackageReadyToUpdate { get; }
        RemoteUpdatePackage CurrentPackage { get; }
        void UpdatePackage(RemoteUpdatePackage package);
        RemoteUpdatePackage GetPackage();
    }
}
