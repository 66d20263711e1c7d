/*
 * Maps the three gRPC services onto the endpoint routes. The configuration and client registration
 * services also accept gRPC-Web calls, for callers such as browsers that cannot speak plain gRPC.
 * The reporting service accepts only native gRPC.
 */
using Garlario.IoTClient.Core.Configuration.GrpcServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Garlario.IoTClient.Core.Reporting.GrpcServices;

namespace Garlario.IoTClient.Core.IoTClient.Extensions;

public static class GrpcServicesMapper
{
    public static void AddGrpcServices(this IEndpointRouteBuilder app)
    {
        app.MapGrpcService<ConfigurationGrpcService>().EnableGrpcWeb();
        app.MapGrpcService<ClientRegistrationGrpcService>().EnableGrpcWeb();
        app.MapGrpcService<ReportingGrpcService>();
    }
}
