/*
 * Read-through view over IRemoteUpdatePackageRepository; every member goes straight to the
 * repository.
 */
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Repositories;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    /// <summary>
    /// The current package as the repository holds it.
    /// </summary>
    public class MonitorRemoteUpdateService : IMonitorRemoteUpdateService
    {
        private readonly IRemoteUpdatePackageRepository _repository;

        public MonitorRemoteUpdateService(IRemoteUpdatePackageRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Reads the repository on each call, so it reflects the latest UpdatePackage without
        /// caching.
        /// </summary>
        public bool IsPackageReadyToUpdate => CurrentPackage.Status == RemoteUpdateStatus.ReadyForUpdate;

        public RemoteUpdatePackage CurrentPackage => _repository.Package();

        /// <summary>
        /// Saving also writes the package to the repository's JSON file.
        /// </summary>
        public void UpdatePackage(RemoteUpdatePackage package) => _repository.UpdatePackage(package);

        /// <summary>
        /// Returns the same package as CurrentPackage.
        /// </summary>
        public RemoteUpdatePackage GetPackage() => _repository.Package();
    }
}
