/*
 * Serves as the configuration facade: it reads and writes the persisted configuration through the
 * repository. After each successful change, it pushes the fresh values into the
 * IoTClientConfigurationProvider found among the configuration root's providers, so IConfiguration
 * readers see them. UpdateAsync compares a snapshot taken before the write with the saved result.
 * It calls the message handler named after each changed cloud-synced string property, and
 * publishes one reconnect request when a reconnect property changed. Shutdown requests go to the
 * message bus, connection state comes from the connection status service, and the installed
 * version comes from the Windows Installer API and the registry.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Extensions.Configuration;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Core.Configuration.CustomConfigurations;
using Garlario.IoTClient.Core.Configuration.MessageHandlers;
using Garlario.IoTClient.Core.Domain;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.Configuration;

public class ConfigurationService : IConfigurationService
{
    private readonly IConfigurationRepository _configRepository;
    private readonly IMessageBus _messageBus;
    private readonly IEnumerable<IMessageHandler> _messageHandlers;
    private readonly IConnectionStatusService _connectionStatusService;
    private readonly IConfigurationRoot _configRoot;
    private readonly ILoggingChannel _loggingChannel;
    private readonly IRegistryService _registryService;

    public ConfigurationService(
        ILoggingChannelFactory loggingChannelFactory,
        IConfigurationRepository configRepository,
        IMessageBus messageBus,
        IEnumerable<IMessageHandler> messageHandlers,
        IConnectionStatusService connectionStatusService,
        IConfigurationRoot configRoot,
        IRegistryService registryService)
    {
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ConfigurationService));
        _configRepository = configRepository;
        _messageBus = messageBus;
        _messageHandlers = messageHandlers;
        _connectionStatusService = connectionStatusService;
        _configRoot = configRoot;
        _registryService = registryService;
    }

    public CloudConnectionStatus GarlarioCloudConnectionStatus => _connectionStatusService.CloudConnectionStatus;

    /// <summary>
    /// Reads the repository on every access, so the answer follows the latest saved configuration.
    /// </summary>
    public bool IoTClientIsRegistered => _configRepository.GetConfiguration().HasRegistered();

    public void StopIoTClient()
    {
        _loggingChannel.Log(() => $"Request to shutdown IoTClient received via configuration endpoint.");

        // The payload is empty; the topic alone signals shutdown to its subscribers.
        _messageBus.Publish(MessageTopicName.ShutdownIoTClient.ToString(), string.Empty);
    }

    public Task<bool> InternetConnectionIsAvailableAsync(CancellationToken token)
    {
        return _connectionStatusService.InternetConnectionIsAvailableAsync(token);
    }

    public Domain.Configuration GetConfiguration()
    {
        var configuration = _configRepository.GetConfiguration();
        // Each read also pushes the loaded configuration into the custom provider, keeping
        // IConfiguration consumers in step; if no such provider is registered, the refresh is
        // skipped.
        _configRoot.Providers.OfType<IoTClientConfigurationProvider>().FirstOrDefault()?.Refresh(configuration);

        return configuration;
    }

    public async Task<bool> SaveConnectionStringAsync(string connectionString)
    {
        try
        {
            var result = await _configRepository.SaveConnectionStringAsync(connectionString);
            // A zero result from the repository is reported as false and leaves the provider
            // untouched.
            if (result == 0)
            {
                return false;
            }

            var configuration = _configRepository.GetConfiguration();
            _configRoot.Providers.OfType<IoTClientConfigurationProvider>().FirstOrDefault()?.Refresh(configuration);

            return true;
        }
        catch (Exception ex)
        {
            // The exception is logged here and rethrown as a ConfigurationDataException that
            // carries only a message.
            _loggingChannel.LogException(() => "Error in SaveConnectionStringAsync, failed to save connection string.", ex);

            throw new ConfigurationDataException("Failed to save connection string");
        }
    }

    public async Task SaveRegistrationDataAsync(RegistrationData registrationData)
    {
        try
        {
            // When an already registered client receives different instrument data, the old
            // connection string is cleared before the new data is stored, leaving the client
            // unregistered until a new connection string is saved.
            if (InstrumentDataChanged(registrationData))
            {
                await _configRepository.SaveConnectionStringAsync(string.Empty);
                _loggingChannel.Log(() => "A modification in instrument data has been identified, leading to the un-registration of the IoT client.", Severity.Warn);
            }

            var result = await _configRepository.SaveRegistrationDataAsync(registrationData);

            // The provider is refreshed only when the repository reports a positive result.
            if (result > 0)
            {
                var configuration = _configRepository.GetConfiguration();
                _configRoot.Providers.OfType<IoTClientConfigurationProvider>().FirstOrDefault()?.Refresh(configuration);
            }
        }
        catch (Exception ex)
        {
            _loggingChannel.LogException(() => "Saving registration data failed", ex);

            throw new ConfigurationDataException("Saving registration data failed");
        }
    }

    public async Task<bool> UpdateAsync(Domain.Configuration configuration)
    {
        try
        {
            // The clone is taken before the update so the later comparisons see old values against
            // new ones; this method either returns true or throws, never returns false.
            var currentConf = _configRepository.GetConfiguration().Clone();
            await _configRepository.UpdateAsync(configuration);
            await _configRepository.SaveChangesAsync();
            var newConf = _configRepository.GetConfiguration();

            _configRoot.Providers.OfType<IoTClientConfigurationProvider>().FirstOrDefault()?.Refresh(newConf);

            // Message handlers run before the reconnect check, and both run after the provider
            // already holds the new values.
            HandleMessage(currentConf, newConf);

            HandleReConnect(currentConf, newConf);
        }
        catch (Exception ex)
        {
            _loggingChannel.LogException(() => "Error in UpdateAsync, failed to update or send the Configuration", ex);

            throw new ConfigurationDataException("Failed to update or send the Configuration");
        }

        return true;
    }

    public string GetIoTClientVersion()
    {
        var productCode = GetProductCodeOfInstalledIoTClient();

        // An empty product code from the installer lookup is still passed to the registry lookup;
        // a missing key or a missing DisplayVersion yields an empty string.
        if (!_registryService.TryGetRegistryKey(productCode, out var registryKey))
        {
            return string.Empty;
        }

        return registryKey?.GetValue("DisplayVersion")?.ToString() ?? string.Empty;
    }

    private bool InstrumentDataChanged(RegistrationData registrationData)
    {
        var currentConfig = _configRepository.GetConfiguration();

        // An unregistered client never counts as changed, so a first registration clears nothing.
        if (!currentConfig.HasRegistered())
        {
            return false;
        }

        return currentConfig.Platform != registrationData.Platform ||
               currentConfig.SerialNumber != registrationData.SerialNumber ||
               currentConfig.InstrumentSize != registrationData.InstrumentSize;
    }

    /// <summary>
    /// Selects properties marked with ReconnectAttribute, whatever their type.
    /// </summary>
    private static readonly Func<PropertyInfo, bool> IsReConnectProperty = d => d.CustomAttributes.Any(a => a.AttributeType == typeof(ReconnectAttribute));

    private void HandleMessage(Domain.Configuration currentConf, Domain.Configuration newConf)
    {
        // Both lists come from the same reflection filter over each object's runtime type and are
        // paired by index.
        var currentProps = currentConf.GetType().GetProperties().Where(GetCloudProperties()).ToList();
        var incomingProps = newConf.GetType().GetProperties().Where(GetCloudProperties()).ToList();

        for (var i = 0; i < currentProps.Count; i++)
        {
            // Null counts as empty, so null against "" is no change. "A" against "B" calls the
            // handler whose Name equals the property name with "B" and the current UTC time; with
            // no matching handler, nothing happens.
            var currentValue = (string?)currentProps[i].GetValue(currentConf) ?? "";
            var incomingValue = (string?)incomingProps[i].GetValue(newConf) ?? "";
            if (currentValue.Equals(incomingValue, StringComparison.InvariantCulture))
            {
                continue;
            }

            var propName = currentProps[i].Name;
            var messageHandler = _messageHandlers.FirstOrDefault(d => d.Name == propName);
            messageHandler?.Handle(propName, incomingValue, DateTimeOffset.UtcNow);
        }
    }

    private void HandleReConnect(Domain.Configuration currentConf, Domain.Configuration newConf)
    {
        // At most one ReconnectToCloud message is published per update, because the loop stops at
        // the first changed property.
        var currentProps = currentConf.GetType().GetProperties().Where(IsReConnectProperty).ToList();

        foreach (var currentProp in currentProps)
        {
            // Int properties compare by boxed value and continue the loop when equal, so they
            // never reach the string comparison.
            if (currentProp.PropertyType == typeof(int))
            {
                var currentValue = currentProp.GetValue(currentConf);
                var newValue = currentProp.GetValue(newConf);
                if (Equals(currentValue, newValue))
                {
                    continue;
                }

                _messageBus.Publish(MessageTopicName.ReconnectToCloud.ToString(), string.Empty);
                break;
            }

            // Properties that are neither int nor string read as empty on both sides and so never
            // trigger a reconnect.
            var currentText = currentProp.GetValue(currentConf) as string ?? "";
            var newText = currentProp.GetValue(newConf) as string ?? "";
            if (!currentText.Equals(newText, StringComparison.InvariantCulture))
            {
                _messageBus.Publish(MessageTopicName.ReconnectToCloud.ToString(), string.Empty);
                break;
            }
        }
    }

    private static Func<PropertyInfo, bool> GetCloudProperties()
    {
        // Only writable string properties that carry CloudSyncAttribute take part in
        // HandleMessage.
        return d => d.PropertyType == typeof(string) &&
                    d.CanWrite &&
                    d.CustomAttributes.Any(a => a.AttributeType == typeof(CloudSyncAttribute));
    }

    [DllImport("msi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern uint MsiEnumRelatedProducts(string upgradeCode, int reserved, int productIndex, StringBuilder productBuffer);

    private static string GetProductCodeOfInstalledIoTClient()
    {
        // The capacity leaves room for a braced GUID product code plus its terminating null.
        var buffer = new StringBuilder(39);

        // Asks for the first product (index 0) related to the fixed upgrade code; any nonzero
        // return, including no related product found, gives an empty string.
        var result = MsiEnumRelatedProducts("{C96E631C-C7D4-4A27-89E9-B7298CCE6E09}", 0, 0, buffer);

        if (result != 0)
        {
            return string.Empty;
        }

        return buffer.ToString();
    }
}
