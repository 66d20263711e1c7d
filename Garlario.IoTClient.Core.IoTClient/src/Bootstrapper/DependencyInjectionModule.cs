/*
 * The assembly attribute points the dependency injection setup at this module. Register maps each
 * service interface to its implementation, using singletons for the plugin, registry, data store
 * and crypto services. IApplication alone uses plain Register.
 */
using System.Collections.Generic;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Core.IoTClient.Services;
using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Services.Cryptography;
using Garlario.MAP.Services.DataStore;

[assembly: DependencyInjectionModule(typeof(Garlario.IoTClient.Core.IoTClient.Bootstrapper.DependencyInjectionModule))]

namespace Garlario.IoTClient.Core.IoTClient.Bootstrapper
{
    internal class DependencyInjectionModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.Register<IApplication, Application>();
            registry.RegisterSingleton<IPluginService, PluginService>();

            registry.RegisterSingleton<IRegistryService, RegistryService>();

            registry.RegisterSingleton<IDataStoreConfiguration, IoTClientDataStoreConfiguration>();
            registry.RegisterSingleton<ICryptoConfiguration, IoTClientCryptoConfiguration>();
        }
    }

    public class IoTClientCryptoConfiguration : ICryptoConfiguration
    {
        /// <summary>
        /// Each read builds a new PrivateKey from the fixed string.
        /// </summary>
        public PrivateKey ApplicationKey => new("IoTClient");

        /// <summary>
        /// Each read returns a new empty list, so no public keys are listed as valid.
        /// </summary>
        public IReadOnlyList<PublicKey> ValidPublicKeys => new List<PublicKey>();
    }

    public class IoTClientDataStoreConfiguration : IDataStoreConfiguration
    {
        public string ApplicationName => "IoT-Client";
        public string? BaseDirectory => null;
    }
}
