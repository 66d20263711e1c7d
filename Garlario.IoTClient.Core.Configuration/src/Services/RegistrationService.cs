/*
 * Registers the instrument with the cloud. It validates the inputs and posts platform, serial
 * number and instrument size as JSON with the caller's bearer token. On a successful reply it
 * stores the returned connection string through the configuration service and publishes it on the
 * AuthenticationCloudRefresh topic. Requests go through the configured proxy and present the
 * customer certificate when a valid path is configured. Failures other than invalid arguments are
 * logged and reported in RegistrationResult instead of being thrown.
 */
using System.Net.Http.Json;
using System.Security.Cryptography.X509Certificates;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Util;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.Configuration.Services;

public class RegistrationService : IRegistrationService
{
    private readonly IConnectionSettingsProvider _connectionSettingsProvider;
    private readonly IMessageBus _messageBus;
    private readonly IConfigurationService _configurationService;
    private readonly IRegistrationHttpClient _registrationHttpClient;
    private readonly ILoggingChannel _loggingChannel;

    public RegistrationService(
        IConnectionSettingsProvider connectionSettingsProvider,
        IConfigurationService configurationService,
        ILoggingChannelFactory loggingChannelFactory,
        IRegistrationHttpClient registrationHttpClient,
        IMessageBus messageBus)
    {
        ArgumentNullException.ThrowIfNull(connectionSettingsProvider);
        ArgumentNullException.ThrowIfNull(configurationService);
        ArgumentNullException.ThrowIfNull(loggingChannelFactory);
        ArgumentNullException.ThrowIfNull(registrationHttpClient);
        ArgumentNullException.ThrowIfNull(messageBus);

        _connectionSettingsProvider = connectionSettingsProvider;
        _messageBus = messageBus;
        _configurationService = configurationService;
        _registrationHttpClient = registrationHttpClient;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(RegistrationService));
    }

    public async Task<RegistrationResult> RegisterAsync([NotNull] string platform, [NotNull] string serialNumber, [NotNull] int instrumentSize, [NotNull] string token)
    {
        // These checks run outside the try, so a blank platform, serial number or token throws to
        // the caller; instrumentSize is not checked.
        ArgumentException.ThrowIfNullOrWhiteSpace(platform);
        ArgumentException.ThrowIfNullOrWhiteSpace(serialNumber);
        ArgumentException.ThrowIfNullOrWhiteSpace(token);

        try
        {
            // With default System.Text.Json settings, the property names serialize as platform,
            // serialNumber and instrumentSize.
            var registrationData = new
            {
                platform,
                serialNumber,
                instrumentSize
            };

            var handler = new HttpClientHandler();
            SetupProxy(handler);

            try
            {
                // Only certificate loading problems are caught here and reported as
                // InvalidCertificate; other exceptions reach the outer catch and produce the
                // generic failure.
                if (_connectionSettingsProvider.TryGetValidCustomerCertificatePath(out var customerCertificatesPath))
                {
                    _loggingChannel.Log(() => "Use valid ssl certificate during registration.");
                    handler.ClientCertificates.Add(new X509Certificate2(customerCertificatesPath));
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException or System.Security.Cryptography.CryptographicException)
            {
                _loggingChannel.LogException(() => "Configured certificate is invalid. Registration attempt not possible.", ex);
                return new RegistrationResult(false, "InvalidCertificate");
            }

            using var httpClient = new HttpClient(handler);
            var content = System.Text.Json.JsonSerializer.Serialize(registrationData);
            var response = await _registrationHttpClient.PostAsync(httpClient, token, content);

            if (response.IsSuccessStatusCode)
            {
                // ReadFromJsonAsync uses web defaults, so the ConnectionString property is matched
                // case-insensitively.
                var resData = await response.Content.ReadFromJsonAsync<InstrumentRegistrationResponse>();

                // A success status with a missing body or a blank connection string still counts
                // as a failed registration.
                if (string.IsNullOrWhiteSpace(resData?.ConnectionString))
                {
                    _loggingChannel.Log(() => $"IoT-Client registration failed, the response is invalid", Severity.Error);
                    return new RegistrationResult(false, "Registration failed");
                }

                // Saving comes before publishing, so if the save throws, the outer catch returns a
                // failure and no refresh is published.
                await _configurationService.SaveConnectionStringAsync(resData.ConnectionString);
                _messageBus.Publish(MessageTopicName.AuthenticationCloudRefresh.ToString(), resData.ConnectionString);
                _loggingChannel.Log(() => $"Successfully registered the instrument {platform}~{serialNumber}.{instrumentSize}", Severity.Info);

                return new RegistrationResult(true, "");
            }

            // Non-success status codes fall through to the generic failure result below.
            _loggingChannel.Log(() => $"IoT-Client registration failed with response status code {response.StatusCode}", Severity.Error);
        }
        catch (Exception ex)
        {
            _loggingChannel.LogException(() => $"IoT-Client registration failed", ex);
        }

        return new RegistrationResult(false, "Registration failed");
    }

    private void SetupProxy(HttpClientHandler handler)
    {
        // Without a configured proxy, the handler keeps its default proxy behaviour.
        if (_connectionSettingsProvider.TryGetConfiguredProxy(out var webProxy))
        {
            _loggingChannel.Log(() => "Load proxy configuration successfully.");
            handler.Proxy = webProxy;
            return;
        }

        _loggingChannel.Log(() => "No proxy settings to load detected. Registration will continue without proxy settings.");
    }
}
