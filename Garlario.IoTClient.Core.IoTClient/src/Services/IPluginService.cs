/*
 * Plugins go through three stages. They are registered into the module registry from
 * configuration, then instantiated using the registry and a service collection. The resulting list
 * is then started against an endpoint route builder.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoTClient.Core.IoTClient.Services
{
    internal interface IPluginService
    {
        void RegisterPlugins(IModuleRegistry moduleRegistry, IConfiguration configuration);

        List<IPlugin> InstantiatePlugins(
            IModuleRegistry moduleRegistry,
            IServiceCollection serviceCollection);

        void StartPlugins(List<IPlugin> pluginsToStart, IEndpointRouteBuilder endpointRouteBuilder);
    }
}
