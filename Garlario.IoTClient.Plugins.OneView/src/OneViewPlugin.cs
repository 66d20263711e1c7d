/*
 * Plugs the OneView gRPC service into the host: Register adds no services, and Start maps
 * OneViewGrpcService onto the endpoint routes.
 */
namespace Garlario.IoTClient.Plugins.OneView;

using Common.Contracts;
using GrpcServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
///     Implementation of a Plugin.
/// </summary>
public class OneViewPlugin : IPlugin
{
    /// <inheritdoc />
    public void Register(IServiceCollection services)
    {
    }

    /// <inheritdoc />
    public void Start(IEndpointRouteBuilder routeBuilder)
    {
        // EnableGrpcWeb lets gRPC-Web clients reach the service as well as plain gRPC ones.
        routeBuilder.MapGrpcService<OneViewGrpcService>().EnableGrpcWeb();
    }
}
