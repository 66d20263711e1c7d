/*
 * Registers the logging client's services with the dependency-injection container, which finds
 * this module through the assembly attribute. Both registrations are singletons. The report
 * channel is built on the resolved channel factory, so a single factory instance serves both.
 */
using System.Collections.Generic;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Contracts.Services.Logging.IoT;
using Garlario.MAP.Services.Logging.Client.Channel;
using Garlario.MAP.Services.Logging.Client.IoT;

[assembly: DependencyInjectionModule(typeof(Garlario.MAP.Services.Logging.DiModule))]

namespace Garlario.MAP.Services.Logging
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            // The factory receives every registered data store, logging configuration, signing
            // service and key generator as a collection, plus a single time service.
            registry.RegisterSingleton<ILoggingChannelFactory, LoggingChannelFactory>(() => new LoggingChannelFactory(
                Argument.Of<IEnumerable<Contracts.Services.DataStore.IDataStore>>(),
                Argument.Of<IEnumerable<LoggingConfiguration>>(),
                Argument.Of<IEnumerable<Contracts.Services.Cryptography.ISigningService>>(),
                Argument.Of<IEnumerable<Contracts.Services.Cryptography.IKeyGenerator>>(),
                Argument.Of<Contracts.Services.TimeService.ITimeService>()));
                
            registry.RegisterSingleton<IReportChannel, ReportChannel>(
                () => new ReportChannel(Argument.Of<ILoggingChannelFactory>()));
        }
    }
}
