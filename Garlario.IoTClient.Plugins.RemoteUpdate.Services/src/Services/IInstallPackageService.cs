/*
 * Installs update packages and inspects what is already installed, such as MSI properties,
 * registry entries and older versions.
 */
using System.Threading.Tasks;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    public interface IInstallPackageService
    {
        /// <summary>
        /// Install results come back as InstallStatus, which can report a reboot rather than plain
        /// success.
        /// </summary>
        Task<InstallStatus> InstallAsync(RemoteUpdatePackage package);

        Task<InstallStatus> HandleInProgressInstallationAsync(RemoteUpdatePackage package);

        string GetMsiProperty(string msiFile, string property);

        bool PackageRegisteredInRegistry(RemoteUpdatePackage package);

        bool PackageLowerVersionInstalled(RemoteUpdatePackage package);

        string GetProductCodeOfAlreadyInstalledPackage(string upgradeCode);
    }
}
