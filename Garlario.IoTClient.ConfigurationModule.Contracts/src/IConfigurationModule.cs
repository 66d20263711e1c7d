/*
 * Contract for a disposable configuration module that reads and writes the client configuration,
 * stores registration data and stops the client. It reports connection state both through a
 * property that can be polled and through a change event.
 */
using System;
using Garlario.IoTClient.ConfigurationModule.Contracts.DTOs;

namespace Garlario.IoTClient.ConfigurationModule.Contracts
{
    public interface IConfigurationModule : IDisposable
    {
        event EventHandler<ConnectionStatusMessageEventArgs> ConnectionStatusChanged;

        IoTClientConfiguration GetConfiguration();

        void SetConfiguration(IoTClientConfiguration configurationToSet);

        void StopIoTClient();

        IoTClientConnectionStatus GetCurrentConnectionStatus { get; }
        
        void SaveRegistrationData(RegistrationDataSettings registrationDataSettings);
    }
}
