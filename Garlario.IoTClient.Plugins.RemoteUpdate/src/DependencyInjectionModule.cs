/*
 * Registers RemoteUpdatePlugin as the singleton IPlugin; the assembly attribute names this class
 * as the assembly's dependency injection module.
 */
using Garlario.IoTClient.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

[assembly: DependencyInjectionModule(typeof(Garlario.IoTClient.Plugins.RemoteUpdate.DependencyInjectionModule))]

namespace Garlario.IoTClient.Plugins.RemoteUpdate;

internal class DependencyInjectionModule : IModule
{
    public void Register(ITypeRegistry registry)
    {
        registry.RegisterSingleton<IPlugin, RemoteUpdatePlugin>();
    }
}
