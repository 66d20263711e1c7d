/*
 * Registers the package's wrappers, factories and configuration providers on a
 * Microsoft.Extensions IServiceCollection and returns the same collection so calls can be chained.
 * Lifetimes are mixed: the server configuration provider, environment wrapper, RSA key provider
 * and store factory are transient, so each resolution builds a new instance, while the file,
 * directory, semaphore factory, HTTP and connection settings types are singletons shared by every
 * consumer.
 */
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Common.Util.Cryptography;
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.IoTClient.Common.Util.Wrappers;

namespace Garlario.IoTClient.Common.Util
{
    /// <summary>
    /// Provides extension methods for registering common services in an IServiceCollection.
    /// </summary>
    public static class CommonUtilServiceCollectionExtensions
    {
        /// <summary>
        /// Registers all services in the package with the service collection using transient lifetime.
        /// </summary>
        /// <param name="services">The service collection.</param>
        public static IServiceCollection AddCommonUtilServices(this IServiceCollection services)
        {
            services.AddTransient<IServerConfigurationProvider, ServerConfigurationProvider>();
            services.AddTransient<IEnvironment, EnvironmentWrapper>();
            services.AddSingleton<IFile, FileImpl>();
            services.AddSingleton<IFileInfoWrapper, FileInfoWrapper>();
            services.AddSingleton<IDirectory, DirectoryImpl>();
            services.AddTransient<IRsaKeyValueProvider, RsaKeyValueProvider>();
            services.AddTransient<IX509StoreFactory, X509StoreFactory>();
            services.AddSingleton<ISemaphoreSlimWrapperFactory, SemaphoreSlimWrapperFactory>();
            services.AddSingleton<IHttpClientWrapper, HttpClientWrapper>();
            services.AddSingleton<IHttpClientFactory, HttpClientFactory>();
            services.AddSingleton<IHttpClientHandlerFactory, HttpClientHandlerFactory>();
            // Resolving this singleton also needs IWebProxyFactory and
            // IOptions<AppSettingsConfigurations> on the collection, because its constructor takes
            // both.
            services.AddSingleton<IConnectionSettingsProvider, ClientConfigurationProvider>();
            return services;
        }
    }
}
