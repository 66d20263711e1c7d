/*
 * Registers the plugin's services as singletons in the host's type registry, and the
 * assembly-level attribute names this module so the host can find it. The registrations form two
 * chains. HardwareSender draws on HardwareFileChecker, which reads the path kept by
 * HardwareInfoFileRepository, and on InstrumentConfigurationFileChecker. SoftwareSender stands
 * apart from both chains. QcDataPaths supplies fixed folder locations.
 */
[assembly: Garlario.MAP.Contracts.Services.DependencyInjection.DependencyInjectionModule(typeof(Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.DependencyInjectionModule))]

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo
{
    using System;
    using System.IO;

    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
    using Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders;
    using Garlario.MAP.Contracts.Services.DependencyInjection;

    internal class DependencyInjectionModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            // These two are registered by type alone, so the container builds them through their
            // own constructors. The next five entries pass factory lambdas instead, whose
            // Argument.Of<T>() calls mark each constructor parameter by its type.
            registry.RegisterSingleton<IQcDataPaths, QcDataPaths>();
            registry.RegisterSingleton<IInstrumentConfigurationFileChecker, InstrumentConfigurationFileChecker>();
            registry.RegisterSingleton<IConfigFileRepository, FluentEvoFirmwareRepository>(
                () => new FluentEvoFirmwareRepository(
                    Argument.Of<MAP.Contracts.Services.DataStore.IDataStore>(),
                    Argument.Of<MAP.Contracts.Services.Logging.ILoggingChannelFactory>()));

            registry.RegisterSingleton<IHardwareInfoFileRepository, HardwareInfoFileRepository>(
                () => new HardwareInfoFileRepository(
                    Argument.Of<MAP.Contracts.Services.DataStore.IDataStore>(),
                    Argument.Of<MAP.Contracts.Services.Logging.ILoggingChannelFactory>()));
            // HardwareSender needs IHardwareFileChecker, which is registered further down. As
            // singletons, one instance of each is shared by every consumer.
            registry.RegisterSingleton<IConfigurationHardwareSender, HardwareSender>(
                () => new HardwareSender(
                    Argument.Of<IHardwareFileChecker>(),
                    Argument.Of<IInstrumentConfigurationFileChecker>(),
                    Argument.Of<Common.Contracts.IMessageBus>(),
                    Argument.Of<MAP.Contracts.Services.Logging.ILoggingChannelFactory>(),
                    Argument.Of<Common.Util.Wrappers.IFile>()));
            registry.RegisterSingleton<IConfigurationSoftwareSender, SoftwareSender>(
                () => new SoftwareSender(
                    Argument.Of<IConfigurationManagementRepository>(),
                    Argument.Of<Common.Contracts.IMessageBus>(),
                    Argument.Of<ISoftwareFinder>(),
                    Argument.Of<Microsoft.Extensions.Configuration.IConfiguration>(),
                    Argument.Of<MAP.Contracts.Services.Logging.ILoggingChannelFactory>()));
            registry.RegisterSingleton<IHardwareFileChecker, HardwareFileChecker>(
                () => new HardwareFileChecker(
                    Argument.Of<IHardwareInfoFileRepository>(),
                    Argument.Of<Microsoft.Extensions.Configuration.IConfiguration>(),
                    Argument.Of<MAP.Contracts.Services.Logging.ILoggingChannelFactory>()));
        }
    }

    /// <summary>
    /// Default folder locations. Both properties are settable, so the values below are only the
    /// starting state.
    /// </summary>
    internal class QcDataPaths : IQcDataPaths
    {
        /// <summary>
        /// Two source folders, both under the machine-wide common application data folder.
        /// </summary>
        public string[] SourcePaths { get; set; } = new string[]
        {
             Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "VisionX", "ServiceSW", "InstrumentStatistics"),       
             Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "StatisticData")
        };

        /// <summary>
        /// The archive folder sits inside the second source folder above.
        /// </summary>
        public string ArchivePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "StatisticData", "Archive");
    }
}
