/*
 * Reads the stored update package and replaces it with a new one.
 */
namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Repositories;

public interface IRemoteUpdatePackageRepository
{
    Domain.RemoteUpdatePackage Package();

    void UpdatePackage(Domain.RemoteUpdatePackage package);
}
