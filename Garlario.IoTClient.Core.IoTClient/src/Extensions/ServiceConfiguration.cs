/*
 * Registers the framework services the host needs: data protection, authorization, gRPC and a CORS
 * policy.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Garlario.IoTClient.Core.IoTClient.Extensions;

public static class ServiceConfiguration
{
    public static void ConfigureServices(this WebApplicationBuilder builder)
    {
        builder.Services.AddDataProtection();
        builder.Services.AddAuthorization(); //Authorization Middle.
        builder.Services.AddGrpc();
        builder.Services.AddCors(options =>
        {
            options.AddPolicy("AllowOrigin",
                builder =>
                {
                    // The lambda's builder is the CORS policy builder, not the outer
                    // WebApplicationBuilder. The policy named AllowOrigin admits one local origin
                    // with any header and any method, and it takes effect only where it is applied
                    // by that name.
                    builder.WithOrigins("http://localhost:7522")
                        .AllowAnyHeader()
                        .AllowAnyMethod();
                });
        });
    }
}
