/*
 * Registers the remote update services with the dependency-injection container, each as a
 * singleton, when the host loads this assembly through its DependencyInjectionModule attribute.
 */
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Repositories;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services;
using Garlario.MAP.Contracts.Services.DependencyInjection;

[assembly: DependencyInjectionModule(typeof(Garlario.IoTClient.Plugins.RemoteUpdate.Services.DependencyInjectionModule))]

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services;

/// <summary>
/// Registers the remote update services (one instance each, sharing the current package).
/// </summary>
internal class DependencyInjectionModule : IModule
{
    public void Register(ITypeRegistry registry)
    {
        // DownloadPath reads its folder once, so every service shares the same download folder.
        registry.RegisterSingleton<IDownloadPath, DownloadPath>();
        // Because there is one instance, the repository's in-memory package is the one seen by
        // every service that takes IRemoteUpdatePackageRepository, such as
        // MonitorRemoteUpdateService.
        registry.RegisterSingleton<IRemoteUpdatePackageRepository, RemoteUpdatePackageRepository>();
        registry.RegisterSingleton<IMonitorRemoteUpdateService, MonitorRemoteUpdateService>();
        registry.RegisterSingleton<IHttpClientService, HttpClientService>();
        registry.RegisterSingleton<IDownloadPackageService, DownloadPackageService>();
        registry.RegisterSingleton<IPackageVerificationService, PackageVerificationService>();
        registry.RegisterSingleton<IInstallPackageService, InstallPackageService>();
        registry.RegisterSingleton<IRemoteUpdateService, RemoteUpdateService>();
    }
}
