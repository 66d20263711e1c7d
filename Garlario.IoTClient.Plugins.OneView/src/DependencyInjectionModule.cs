/*
 * Registers OneViewPlugin as a singleton IPlugin through the module class named in this
 * assembly-level attribute, which lets the host find and load the plugin.
 */
[assembly: Garlario.MAP.Contracts.Services.DependencyInjection.DependencyInjectionModule(typeof(Garlario.IoTClient.Plugins.OneView.DependencyInjectionModule))]

namespace Garlario.IoTClient.Plugins.OneView;

using Common.Contracts;
using MAP.Contracts.Services.DependencyInjection;

/// <summary>
///     Loads DependencyInjection for this assembly.
/// </summary>
internal class DependencyInjectionModule : IModule
{
    /// <inheritdoc />
    public void Register(ITypeRegistry registry)
    {
        registry.RegisterSingleton<IPlugin, OneViewPlugin>();
    }
}
