/*
 * Contract the gRPC services use for the IoT client's configuration. It covers reading and
 * updating it, saving registration data and connection strings, reporting cloud, registration and
 * internet status, stopping the client and giving its version.
 */
using Garlario.IoTClient.Core.Domain;

namespace Garlario.IoTClient.Core.Configuration
{
    public interface IConfigurationService
    {
        CloudConnectionStatus GarlarioCloudConnectionStatus { get; }

        bool IoTClientIsRegistered { get; }

        Task<bool> InternetConnectionIsAvailableAsync(CancellationToken token);

        Domain.Configuration GetConfiguration();

        Task<bool> UpdateAsync(Domain.Configuration configuration);

        void StopIoTClient();

        Task<bool> SaveConnectionStringAsync(string connectionString);

        Task SaveRegistrationDataAsync(RegistrationData registrationData);

        string GetIoTClientVersion();
    }
}
