/*
 * Registers the package's services with the platform's ITypeRegistry, and the assembly attribute
 * names this class as the module to use. Every mapping here is a singleton, including the ones the
 * IServiceCollection extension registers as transient, so all consumers share one instance of
 * each.
 */
using Garlario.IoTClient.Common.Util.Cryptography;
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.IoTClient.Common.Util.Wrappers;
using Garlario.MAP.Contracts.Services.DependencyInjection;

[assembly: DependencyInjectionModule(typeof(Garlario.IoTClient.Common.Util.DependencyInjectionModule))]

namespace Garlario.IoTClient.Common.Util
{
    internal class DependencyInjectionModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IServerConfigurationProvider, ServerConfigurationProvider>();
            registry.RegisterSingleton<IEnvironment, EnvironmentWrapper>();
            registry.RegisterSingleton<IFile, FileImpl>();
            registry.RegisterSingleton<IFileInfoWrapper, FileInfoWrapper>();
            registry.RegisterSingleton<IDirectory, DirectoryImpl>();
            registry.RegisterSingleton<IRsaKeyValueProvider, RsaKeyValueProvider>();
            registry.RegisterSingleton<IX509StoreFactory, X509StoreFactory>();
            registry.RegisterSingleton<ISemaphoreSlimWrapperFactory, SemaphoreSlimWrapperFactory>();
            registry.RegisterSingleton<IHttpClientWrapper, HttpClientWrapper>();
            registry.RegisterSingleton<IHttpClientFactory, HttpClientFactory>();
            registry.RegisterSingleton<IHttpClientHandlerFactory, HttpClientHandlerFactory>();
            // IWebProxyFactory, registered next, is a constructor dependency of
            // ClientConfigurationProvider.
            registry.RegisterSingleton<IConnectionSettingsProvider, ClientConfigurationProvider>();

            // Factory
            registry.RegisterSingleton<IWebProxyFactory, WebProxyFactory>();
        }
    }
}
