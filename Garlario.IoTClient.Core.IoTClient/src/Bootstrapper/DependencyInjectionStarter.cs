using System;
using System.Reflection;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Services.DependencyInjection.DryIoC;

namespace Garlario.IoTClient.Core.IoTClient.Bootstrapper
{
    /// <summary>
    /// Builds the module registry over one DryIoc container and registers the host's module
    /// assemblies; Dispose releases the container.
    /// </summary>
    internal sealed class DependencyInjectionStarter : IDisposable
    {
        /// <summary>
        /// The assemblies beside the host whose [assembly: DependencyInjectionModule] modules the host needs.
        /// </summary>
        private static readonly string[] ModuleAssemblyNames =
        {
            "Garlario.MAP.Services.DataStore",
            "Garlario.MAP.Services.Cryptography",
            "Garlario.MAP.Services.TimeService",
            "Garlario.MAP.Services.Logging",
            "Garlario.IoTClient.Common.Util",
            "Garlario.IoTClient.Core.MessageBus",
            "Garlario.IoTClient.Core.MessageHandler",
            "Garlario.IoTClient.SoftwareSecurityModule"
        };

        internal Garlario.MAP.Contracts.Services.DependencyInjection.IContainer DiContainer { get; private set; }

        internal IContainer OriginalDryIocContainer { get; private set; }

        internal IModuleRegistry SetupDependencyInjection()
        {
            OriginalDryIocContainer = new DryIoc.Container();
            var moduleRegistry = new DryIocRegistry(OriginalDryIocContainer);

            moduleRegistry.RegisterAssembly(typeof(DependencyInjectionStarter).Assembly);
            foreach (var assemblyName in ModuleAssemblyNames)
            {
                moduleRegistry.RegisterAssembly(Assembly.Load(assemblyName));
            }

            DiContainer = moduleRegistry.CreateContainer();
            return moduleRegistry;
        }

        /// <summary>
        /// Disposing the container wrapper disposes the DryIoc container and the singletons it made.
        /// </summary>
        public void Dispose()
        {
            DiContainer?.Dispose();
        }
    }
}
