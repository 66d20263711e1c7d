using System.Reflection;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DependencyInjection.DryIoC;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Stubs.Registry;

namespace Garlario.IoTClient.Plugins.Tests;

/// <summary>
/// The host's composition for the plug-ins: the message bus module and the plug-in assemblies' modules on a DryIoc
/// registry, with settings, the registry stand-in and a silent logging factory handed in.
/// </summary>
internal sealed class PluginContainer : IDisposable
{
    private readonly DryIoc.Container _container = new();

    private PluginContainer(IReadOnlyDictionary<string, string?> settings, IRegistryService registry, params Type[] pluginTypes)
    {
        var registration = new DryIocRegistry(_container);
        registration.RegisterAssembly(Assembly.Load("Garlario.IoTClient.Core.MessageBus"));
        foreach (var type in pluginTypes)
        {
            registration.RegisterAssembly(type.Assembly);
        }

        registration.RegisterInstance<ILoggingChannelFactory>(NullLogging.Factory);
        registration.RegisterInstance<IRegistryService>(registry);
        registration.RegisterInstance<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(settings).Build());
        Container = registration.CreateContainer();
    }

    public MAP.Contracts.Services.DependencyInjection.IContainer Container { get; }

    public IMessageBus Bus => Container.Resolve<IMessageBus>();

    public static PluginContainer Start(IReadOnlyDictionary<string, string?> settings, IRegistryService? registry = null, params Type[] pluginTypes) =>
        new(settings, registry ?? new InMemoryRegistryService(), pluginTypes);

    /// <summary>A gRPC service as ASP.NET activates it.</summary>
    public T Service<T>() => ActivatorUtilities.CreateInstance<T>(_container);

    public void Dispose() => _container.Dispose();
}
