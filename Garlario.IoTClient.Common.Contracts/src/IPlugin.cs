/*
 * Defines two plugin hooks: add services to the DI container, then map endpoints at startup.
 */
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Garlario.IoTClient.Common.Contracts
{
    public interface IPlugin
    {
        void Register(IServiceCollection services);
        void Start(IEndpointRouteBuilder routeBuilder);
    }
}
