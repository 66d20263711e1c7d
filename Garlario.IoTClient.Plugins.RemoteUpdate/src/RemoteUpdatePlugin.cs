/*
 * Plugin entry point: Register adds no services, and Start maps the remote update gRPC service
 * with gRPC-Web enabled.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Plugins.RemoteUpdate.GrpcServices;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services;

namespace Garlario.IoTClient.Plugins.RemoteUpdate;

/// <summary>
/// Remote update plugin
/// </summary>
public class RemoteUpdatePlugin : IPlugin
{
    /// <inheritdoc />
    public void Register(IServiceCollection services)
    {
    }

    /// <inheritdoc />
    public void Start(IEndpointRouteBuilder routeBuilder)
    {
        routeBuilder.MapGrpcService<RemoteUpdateGrpcService>().EnableGrpcWeb();
        // The resolved instance is discarded, so the container builds IRemoteUpdateService at
        // start; GetRequiredService throws if no registration exists.
        routeBuilder.ServiceProvider.GetRequiredService<IRemoteUpdateService>();
    }
}
