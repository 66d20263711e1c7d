using System.Linq.Expressions;

using Garlario.IoTClient.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

[assembly: DependencyInjectionModule(typeof(Garlario.IoTClient.Core.MessageBus.DependencyInjectionModule))]

namespace Garlario.IoTClient.Core.MessageBus
{
    /// <summary>
    ///     Module providing MessageBus registrations
    /// </summary>
    class DependencyInjectionModule : IModule
    {
        /// <summary>
        ///     Registers types to the type registry
        /// </summary>
        /// <param name="registry">Type registry</param>
        public void Register(ITypeRegistry registry)
        {
            // One shared bus for the whole container, so every subscriber and publisher sees the
            // same topic table.
            registry.RegisterSingleton<IMessageBus, MessageBus>(() => new MessageBus());
        }
    }
}
