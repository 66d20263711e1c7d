/*
 * Registers RegistryHelper and SoftwareFinder as singleton implementations of their contracts, and
 * the assembly-level attribute points at this module for the assembly's dependency injection
 * setup.
 */
using System.Runtime.Versioning;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

[assembly: DependencyInjectionModule(typeof(Garlario.IoTClient.Plugins.ConfigurationManagement.Core.DependencyInjectionModule))]

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Core;

/// <summary>
/// Module to register configuration management components into dependency injection configuration.
/// </summary>
[SupportedOSPlatform("windows")]
internal class DependencyInjectionModule : IModule
{
    /// <inheritdoc />
    public void Register(ITypeRegistry registry)
    {
        registry.RegisterSingleton<IRegistryHelper, RegistryHelper>();
        // SoftwareFinder receives the IRegistryHelper registered above through its constructor.
        registry.RegisterSingleton<ISoftwareFinder, SoftwareFinder>();
    }
}
