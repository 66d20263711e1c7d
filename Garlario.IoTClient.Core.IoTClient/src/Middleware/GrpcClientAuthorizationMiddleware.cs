using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Policy;
using Microsoft.AspNetCore.Http;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.IoTClient.Middleware
{
    /// <summary>
    /// grpc client authorization middleware
    /// </summary>
    public class GrpcClientAuthorizationMiddleware : IAuthorizationMiddlewareResultHandler
    {
        private const string GrpcClientPath = "GrpcClientPath";
        private readonly ILoggingChannel _loggerChannel;

        private readonly AuthorizationMiddlewareResultHandler _defaultHandler = new AuthorizationMiddlewareResultHandler();

        /// <summary>
        /// Initializes a new instance of the <see cref="GrpcClientAuthorizationMiddleware"/> class.
        /// </summary>
        /// <param name="loggingChannelFactory">logging channel factory instance</param>
        /// <exception cref="ArgumentNullException"></exception>
        public GrpcClientAuthorizationMiddleware([NotNull] ILoggingChannelFactory loggingChannelFactory)
        {
            ArgumentNullException.ThrowIfNull(loggingChannelFactory, nameof(loggingChannelFactory));
            this._loggerChannel = loggingChannelFactory.CreateChannel(typeof(GrpcClientAuthorizationMiddleware));
        }

        /// <summary>
        /// Handle authorization middleware functionality.
        /// </summary>
        /// <param name="next">Request delegate instance.</param>
        /// <param name="context">context instance.</param>
        /// <param name="policy">policy instance.</param>
        /// <param name="authorizeResult">policy authorize result instance.</param>
        /// <returns>Task.</returns>
        public async Task HandleAsync(RequestDelegate next, HttpContext context, AuthorizationPolicy policy, PolicyAuthorizationResult authorizeResult)
        {
            // Only the presence of the GrpcClientPath claim is checked here; the claim's value is
            // never compared.
            var grpcClientPathClaim = context.User.Claims.FirstOrDefault(d => d.Type == GrpcClientPath);
            if (grpcClientPathClaim?.Value != null)
            {
                await _defaultHandler.HandleAsync(next, context, policy, authorizeResult);
            }
            else
            {
                _loggerChannel.Log(() => "GrpcClientPath is null, hence it is unauthorized request", Severity.Debug);
                // The 401 is set directly and next is never called, so the pipeline ends without
                // running the default handler.
                context.Response.StatusCode = 401;
            }
        }
    }
}
