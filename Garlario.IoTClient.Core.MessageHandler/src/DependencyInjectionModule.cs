/*
 * Wires this assembly's message handling into dependency injection; the assembly attribute points
 * the framework at the module class declared below.
 */
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

[assembly: DependencyInjectionModule(typeof(Garlario.IoTClient.Core.MessageHandler.DependencyInjectionModule))]

namespace Garlario.IoTClient.Core.MessageHandler
{
    internal class DependencyInjectionModule : IModule
    {
        /// <summary>
        /// Registering as a singleton makes every IMessagesSender request share one
        /// ReportingMessageHandler instance.
        /// </summary>
        public void Register(ITypeRegistry registry) =>
            registry.RegisterSingleton<IMessagesSender, ReportingMessageHandler>();
    }
}
