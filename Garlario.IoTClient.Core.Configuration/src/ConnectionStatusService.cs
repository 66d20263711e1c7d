/*
 * Answers two connectivity questions for the configuration layer. The cloud connection status is
 * not fetched but mirrored: the constructor subscribes to the CloudConnectionStatus topic, and
 * each message of the right type overwrites the stored value. Internet availability is probed on
 * demand by a GET to a configured test URI, through a configured proxy if there is one. The probe
 * succeeds only when the response status code is in a configured whitelist.
 */
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Util;
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.IoTClient.Core.Domain;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.Configuration;

public class ConnectionStatusService : IConnectionStatusService
{
    private readonly IConnectionSettingsProvider _connectionSettingsProvider;
    private readonly ILoggingChannel _loggingChannel;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IHttpClientHandlerFactory _httpClientHandlerFactory;
    private const int TimeoutForInternetConnectionCheckInMs = 3000;

    public ConnectionStatusService(
        IConnectionSettingsProvider connectionSettingsProvider,
        ILoggingChannelFactory loggingChannelFactory,
        IMessageBus messageBus,
        IHttpClientFactory httpClientFactory,
        IHttpClientHandlerFactory httpClientHandlerFactory)
    {
        ArgumentNullException.ThrowIfNull(connectionSettingsProvider);
        ArgumentNullException.ThrowIfNull(loggingChannelFactory);
        ArgumentNullException.ThrowIfNull(messageBus);
        ArgumentNullException.ThrowIfNull(httpClientFactory);
        ArgumentNullException.ThrowIfNull(httpClientHandlerFactory);

        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ConnectionStatusService));
        _connectionSettingsProvider = connectionSettingsProvider;
        _httpClientFactory = httpClientFactory;
        _httpClientHandlerFactory = httpClientHandlerFactory;

        // The bus is not stored; status updates reach this class only through this subscription.
        messageBus.Subscribe(MessageTopicName.CloudConnectionStatus.ToString(), ConnectionStatusHandler);
    }

    public async Task<bool> InternetConnectionIsAvailableAsync(CancellationToken token)
    {
        // A missing test URI or a missing whitelist ends the check with false before any request
        // is sent; a missing proxy only means a direct connection.
        if (!_connectionSettingsProvider.TryGetConnectionTestUri(out var connectionTestUri))
        {
            _loggingChannel.Log(() => $"Internet connectivity test not possible, test uri not found.", Severity.Error);
            return false;
        }

        var clientHandler = _httpClientHandlerFactory.CreateHttpClientHandler();

        if (_connectionSettingsProvider.TryGetConfiguredProxy(out var webProxy))
        {
            _loggingChannel.Log(() => $"Setup proxy configuration for internet connectivity test successfully.");
            clientHandler.Proxy = webProxy;
        }
        else
        {
            _loggingChannel.Log(() => $"No proxy configuration found for internet connectivity test. Test will run without proxy settings.");
        }

        if (!_connectionSettingsProvider.TryGetWhitelistedHttpStatusCodes(out var whitelistedHttpStatusCodes))
        {
            _loggingChannel.Log(() => $"Internet connectivity test not possible, whitelist of http status codes not found.");
            return false;
        }

        return await ExecuteInternetAvailabilityCheckAsync(clientHandler, connectionTestUri, whitelistedHttpStatusCodes, token);
    }

    private async Task<bool> ExecuteInternetAvailabilityCheckAsync(
        HttpClientHandler clientHandler,
        Uri connectionTestUri,
        HashSet<System.Net.HttpStatusCode> whitelistedHttpStatusCodes,
        CancellationToken token)
    {
        using var client = _httpClientFactory.CreateHttpClient(clientHandler);
        // The timeout is set on the freshly created client before its first request; slower
        // answers end in TaskCanceledException and a false result.
        client.Timeout = TimeSpan.FromMilliseconds(TimeoutForInternetConnectionCheckInMs);

        try
        {
            // Caller cancellation and timeout both surface as TaskCanceledException and are
            // reported as false rather than thrown.
            var httpResponse = await client.GetAsync(connectionTestUri, token);

            if (httpResponse == null)
            {
                _loggingChannel.Log(() => $"No response for internet connection check received.");
                return false;
            }

            // For example, with a whitelist of OK and NoContent, a 301 response returns false,
            // while any whitelisted status, even an error code, counts as internet available.
            if (!whitelistedHttpStatusCodes.Contains(httpResponse.StatusCode))
            {
                _loggingChannel.Log(() => $"Received status code: {httpResponse.StatusCode} is not whitelisted.");
                return false;
            }

            return true;
        }
        catch (InvalidOperationException ex)
        {
            _loggingChannel.LogException(() => $"The HttpClient is in an invalid state.", ex);
        }
        catch (HttpRequestException ex)
        {
            _loggingChannel.LogException(() => $"A network or connectivity issue occurred while trying to reach internet.", ex);
        }
        catch (TaskCanceledException ex)
        {
            _loggingChannel.LogException(() => $"The request timed out or was cancelled.", ex);
        }
        catch (Exception ex)
        {
            _loggingChannel.LogException(() => $"Unexpected error occured during checking the internet connection.", ex);
        }

        // Every caught exception falls through to this false result after being logged.
        return false;
    }

    /// <summary>
    /// Holds the default value of CloudConnectionStatus until the first status message arrives.
    /// </summary>
    public CloudConnectionStatus CloudConnectionStatus { get; private set; }

    private void ConnectionStatusHandler(object incomingMessage)
    {
        // Messages of another type are logged and ignored, leaving the last stored status in
        // place.
        if (incomingMessage is not CloudConnectionStatus connectionStatus)
        {
            _loggingChannel.Log(() => $"OnCloudConnectionStatusChanged, received message not of type {typeof(CloudConnectionStatus)}", Severity.Warn);
            return;
        }

        CloudConnectionStatus = connectionStatus;
    }
}
