/*
 * Plug-in entry point whose Start resolves the configuration management module from the service
 * provider. Resolving that singleton runs its constructor, which sends the first data round and
 * starts the daily timer.
 */
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    internal class ConfigurationManagementPlugin : IPlugin
    {
        public void Register(IServiceCollection services)
        {
        }

        public void Start(IEndpointRouteBuilder routeBuilder)
        {
            routeBuilder.ServiceProvider.GetRequiredService<IConfigurationManagementModule>();
        }
    }
}
