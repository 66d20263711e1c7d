/*
 * Handles the gRPC registration request. It checks the caller's token, reads the platform and
 * serial number from the stored configuration, and passes them with the instrument size and token
 * to the registration service. Every failure comes back as an Error status in the response, except
 * a null request, which throws.
 */
using System;
using System.Threading.Tasks;
using Grpc.Core;
using Garlario.IoTClient.Core.Configuration.Services;
using Api = global::CoreConfiguration;

namespace Garlario.IoTClient.Core.Configuration.GrpcServices
{
    public class ClientRegistrationGrpcService : Api.RegistrationGrpcService.RegistrationGrpcServiceBase
    {
        private readonly IRegistrationService _registrationService;
        private readonly IConfigurationService _configurationService;

        public ClientRegistrationGrpcService(IRegistrationService registrationService, IConfigurationService configurationService)
        {
            _registrationService = registrationService;
            _configurationService = configurationService;
        }

        public override async Task<Api.RegistrationResponse> Register(Api.RegistrationPayload request, ServerCallContext context)
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            if (string.IsNullOrWhiteSpace(request.Token))
            {
                return new Api.RegistrationResponse { Status = Api.ResponseStatus.Error, Error = "Registration token cannot be null or empty." };
            }

            var configuration = _configurationService.GetConfiguration();
            // Both identifiers must already be stored. If either is blank, the call is refused
            // without contacting the registration service.
            if (string.IsNullOrWhiteSpace(configuration.Platform) || string.IsNullOrWhiteSpace(configuration.SerialNumber))
            {
                return new Api.RegistrationResponse { Status = Api.ResponseStatus.Error, Error = "Registration failed" };
            }

            var registrationResult = await _registrationService.RegisterAsync(configuration.Platform, configuration.SerialNumber, configuration.InstrumentSize, request.Token);
            // The service's HasRegistered flag decides the status, and its error text is passed
            // through unchanged on failure.
            if (registrationResult.HasRegistered)
            {
                return new Api.RegistrationResponse { Status = Api.ResponseStatus.Ok };
            }

            return new Api.RegistrationResponse { Status = Api.ResponseStatus.Error, Error = registrationResult.Error };
        }
    }
}
