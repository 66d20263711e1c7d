/*
 * Serves gRPC endpoints that read and change the IoT client's configuration, stream its connection
 * status, save registration data, read system proxy settings and stop the client. Most calls go
 * straight to IConfigurationService, but SetConfigurations first validates the proxy and
 * certificate input itself. The proxy password is never sent out in plain form: GetConfigurations
 * sends its SHA-256 hash, and SetConfigurations treats that same hash coming back as "unchanged".
 * Failures in the save, shutdown and proxy calls are logged and turned into response values
 * instead of exceptions.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.IoTClient.Common.Util.Wrappers;
using Garlario.IoTClient.Core.Configuration.Services;
using Garlario.MAP.Contracts.Services.Logging;
using Api = global::CoreConfiguration;
using Domain = Garlario.IoTClient.Core.Domain;

namespace Garlario.IoTClient.Core.Configuration.GrpcServices
{
    public class ConfigurationGrpcService : Api.ConfigGrpcService.ConfigGrpcServiceBase
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly IConfigurationService _configurationService;
        private readonly ISystemWebProxyProvider _systemWebProxyProvider;

        /// <summary>
        /// Used only as a cancellable delay between status messages in GetConnectionStatus.
        /// </summary>
        private readonly ISemaphoreSlimWrapper _semaphoreSlimWrapper;
        /// <summary>
        /// Pause in milliseconds between two status messages, which is 5 seconds.
        /// </summary>
        private const int ConnectionStatusDelay = 5_000;

        public ConfigurationGrpcService(IConfigurationService configurationService, ILoggingChannelFactory loggingChannelFactory, ISystemWebProxyProvider systemWebProxyProvider, ISemaphoreSlimWrapperFactory semaphoreSlimWrapperFactory)
        {
            ArgumentNullException.ThrowIfNull(configurationService, nameof(configurationService));
            ArgumentNullException.ThrowIfNull(loggingChannelFactory, nameof(loggingChannelFactory));
            ArgumentNullException.ThrowIfNull(systemWebProxyProvider, nameof(systemWebProxyProvider));
            ArgumentNullException.ThrowIfNull(semaphoreSlimWrapperFactory, nameof(semaphoreSlimWrapperFactory));

            _configurationService = configurationService;
            _systemWebProxyProvider = systemWebProxyProvider;
            _semaphoreSlimWrapper = semaphoreSlimWrapperFactory.CreateSemeSemaphoreSlimWrapper();
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ConfigurationGrpcService));
        }

        public override Task<Api.ConfigurationResponse> GetConfigurations(Api.Empty request, ServerCallContext context)
        {
            var configuration = _configurationService.GetConfiguration();

            // Null fields become empty strings because protobuf string setters reject null. A
            // non-blank password is replaced by its hash so the plain text is not returned.
            var response = new Api.ConfigurationResponse
            {
                Alias = configuration.Alias ?? string.Empty,
                Platform = configuration.Platform ?? string.Empty,
                ProxyHost = configuration.ProxyHost ?? string.Empty,
                ProxyPort = configuration.ProxyPort ?? string.Empty,
                ProxyUsername = configuration.ProxyUsername ?? string.Empty,
                ProxyPassword = !string.IsNullOrWhiteSpace(configuration.ProxyPassword) ? GetHashPassword(configuration.ProxyPassword) : string.Empty,
                SerialNumber = configuration.SerialNumber ?? string.Empty,
                Size = configuration.InstrumentSize,
                CustomCertificatePath = configuration.CustomCertificatePath ?? string.Empty,
                IotClientVersion = _configurationService.GetIoTClientVersion(),
            };
            return Task.FromResult(response);
        }

        public override async Task<Api.Response> SetConfigurations(Api.ConfigurationRequest request, ServerCallContext context)
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            // A port without a host is rejected here. The opposite case, a host without a valid
            // port, is caught by the port check below.
            if (string.IsNullOrWhiteSpace(request.ProxyHost) && !string.IsNullOrWhiteSpace(request.ProxyPort))
            {
                return new Api.Response { Status = Api.SaveStatus.Error, Error = "InvalidProxyConfig" };
            }

            // The certificate is checked only when a path is given, so an empty path is accepted
            // and saved as it is.
            if (!string.IsNullOrWhiteSpace(request.CustomCertificatePath) && CertificateIsNotValid(request.CustomCertificatePath))
                return new Api.Response { Status = Api.SaveStatus.Error, Error = "InvalidCertificate" };

            // Once a host is set, the port must consist of plain digits.
            if (!string.IsNullOrWhiteSpace(request.ProxyHost) && ProxyPortIsNotValid(request.ProxyPort))
                return new Api.Response { Status = Api.SaveStatus.Error, Error = "InvalidProxyConfig" };

            // The stored configuration is read only to resolve the password placeholder below.
            var configuration = _configurationService.GetConfiguration();

            // Only the fields this endpoint edits are set; platform, serial number and size are
            // not taken from the request. The password check undoes the masking in
            // GetConfigurations: with "abc" stored, the client receives H, the hex SHA-256 of
            // "abc". Sending H back keeps "abc", while any other value such as "xyz" replaces it.
            // With no stored password the hash is empty, so an empty request keeps the null.
            var updatedConfig = new Domain.Configuration
            {
                Alias = request.Alias,
                ProxyHost = request.ProxyHost,
                ProxyPort = request.ProxyPort,
                ProxyUsername = request.ProxyUsername,

                ProxyPassword = request.ProxyPassword == GetHashPassword(configuration.ProxyPassword) ? configuration.ProxyPassword : request.ProxyPassword,

                CustomCertificatePath = request.CustomCertificatePath,
            };

            try
            {
                await _configurationService.UpdateAsync(updatedConfig);
                return new Api.Response { Status = Api.SaveStatus.Ok };
            }
            catch (Domain.ConfigurationDataException ex)
            {
                // Only ConfigurationDataException becomes an error response; any other exception
                // from UpdateAsync propagates to gRPC.
                _loggingChannel.LogException(() => "Updating configuration failed", ex);
                return new Api.Response { Status = Api.SaveStatus.Error, Error = ex.Message };
            }
        }

        public override async Task GetConnectionStatus(Api.Empty request, IServerStreamWriter<Api.ConnectionStatusMessage> responseStream, ServerCallContext context)
        {
            // Sends one status message per cycle until the client cancels the call.
            while (!context.CancellationToken.IsCancellationRequested)
            {
                // When the cloud is connected, the || short-circuits, so the internet check is
                // skipped and internet is reported as available.
                var isConnectedToGarlarioCloud = _configurationService.GarlarioCloudConnectionStatus == Domain.CloudConnectionStatus.Connected;
                await responseStream.WriteAsync(new Api.ConnectionStatusMessage
                {
                    IsRegistered = _configurationService.IoTClientIsRegistered,
                    IsConnectedToGarlarioCloud = isConnectedToGarlarioCloud,
                    IsConnectedToInternet = isConnectedToGarlarioCloud || await _configurationService.InternetConnectionIsAvailableAsync(context.CancellationToken),
                });

                // Waits up to 5 s between messages. Passing the call's token lets a cancellation
                // end the wait early.
                await _semaphoreSlimWrapper.WaitAsync(TimeSpan.FromMilliseconds(ConnectionStatusDelay), context.CancellationToken);
            }
        }

        /// <summary>
        /// Unlike the other endpoints in this service, this one requires an authorized caller.
        /// </summary>
        [Authorize]
        public override async Task<Api.Response> SaveRegistrationData(Api.RegistrationData request, ServerCallContext context)
        {
            try
            {
                // Any exception is logged, and its message is returned in the Error field.
                await _configurationService.SaveRegistrationDataAsync(new Domain.RegistrationData(request.Platform, request.SerialNumber, request.Size));
                return new Api.Response { Status = Api.SaveStatus.Ok };
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Saving registration data failed", ex);
                return new Api.Response { Status = Api.SaveStatus.Error, Error = ex.Message };
            }
        }

        public override Task<Api.Empty> ShutdownIoTClient(Api.Empty request, ServerCallContext context)
        {
            try
            {
                // Both paths return Empty, so a failed stop can only be seen in the log.
                _configurationService.StopIoTClient();
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Exception during shutdown of IoTClient.", ex);
                return Task.FromResult(new Api.Empty());
            }

            return Task.FromResult(new Api.Empty());
        }

        public override Task<Api.SystemProxySettings> GetSystemProxySettings(Api.Empty request, ServerCallContext context)
        {
            // These empty strings are the answer when no proxy is configured or the lookup fails.
            var result = new Api.SystemProxySettings
            {
                ProxyHost = string.Empty,
                ProxyPort = string.Empty,
            };

            try
            {
                var proxySettings = _systemWebProxyProvider.GetSystemWebProxy();
                if (proxySettings == null)
                    return Task.FromResult(result);

                result.ProxyHost = proxySettings.ProxyHost;
                // Invariant culture formats the port the same way regardless of the machine's
                // locale.
                result.ProxyPort = proxySettings.ProxyPort.ToString(CultureInfo.InvariantCulture);

                return Task.FromResult(result);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Getting system proxy settings failed", ex);
                return Task.FromResult(result);
            }
        }

        private bool CertificateIsNotValid(string newCertificatePath)
        {
            try
            {
                // Loads the certificate from the file. Verify then runs X.509 chain validation, so
                // an untrusted or expired certificate also counts as invalid.
                var cert = new X509Certificate2(newCertificatePath);

                if (!cert.Verify())
                {
                    _loggingChannel.Log(() => "Selected certificate is invalid.");
                    return true;
                }
            }
            catch (CryptographicException cex)
            {
                // An unreadable file or one that is not a certificate raises
                // CryptographicException and counts as invalid. Other exception types are not
                // caught here.
                _loggingChannel.LogException(() => "Selected certificate is invalid.", cex);
                return true;
            }

            return false;
        }

        private bool ProxyPortIsNotValid(string proxyPort)
        {
            if (string.IsNullOrWhiteSpace(proxyPort))
            {
                _loggingChannel.Log(() => "ProxyPort cant be null or empty.");
                return true;
            }

            // NumberStyles.None allows only digits, so "8080" passes while " 8080", "+80", "8,080"
            // or a value above int.MaxValue fails.
            return !int.TryParse(proxyPort, NumberStyles.None, new NumberFormatInfo(), out _);
        }

        private static string GetHashPassword(string? password)
        {
            // Null maps to an empty string, which SetConfigurations relies on when no password is
            // stored.
            if (password is null)
            {
                return string.Empty;
            }

            using (var sha256 = SHA256.Create())
            {
                var encodedPassword = Encoding.UTF8.GetBytes(password!);
                // Produces 64 uppercase hex characters. The same input always gives the same text,
                // which the comparison in SetConfigurations depends on.
                return Convert.ToHexString(sha256.ComputeHash(encodedPassword));
            }
        }
    }
}
