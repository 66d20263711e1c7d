/*
 * Registers this adapter's services with the container, which finds this module through the
 * assembly-level attribute below. Every registration is a singleton, so the repository, driver
 * manager and module each have one instance per process. The OS data sender is built by a factory
 * that supplies its message bus, logging factory and registry service through Argument.Of.
 */
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter.QcData;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

[assembly: DependencyInjectionModule(typeof(Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter.DependencyInjectionModule))]

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    internal class DependencyInjectionModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IPlugin, ConfigurationManagementPlugin>();

            registry.RegisterSingleton<IStatusMessageRepository, StatusMessageRepository>();

            registry.RegisterSingleton<IQcDataService, QcDataService>();
            registry.RegisterSingleton<IQcDataRepository, QcDataRepository>();

            registry.RegisterSingleton<IDriverManager, DriverManager>();
            registry.RegisterSingleton<IConfigurationManagementRepository, ConfigurationManagementRepository>();
            // As a singleton, the module's constructor, and with it the first send and the timer,
            // runs once, when the plugin's Start first resolves it.
            registry.RegisterSingleton<IConfigurationManagementModule, ConfigurationManagementModule>();
            registry.RegisterSingleton<IOperatingSystemDataSender, OperatingSystemDataSender>(
                () => new OperatingSystemDataSender(
                    Argument.Of<IMessageBus>(),
                    Argument.Of<MAP.Contracts.Services.Logging.ILoggingChannelFactory>(),
                    Argument.Of<IRegistryService>()));

            registry.RegisterSingleton<IModuleIniFiller, ModuleIniFiller>();
            registry.RegisterSingleton<IW32Tools, W32Tools>();
        }
    }
}
