/*
 * Reads the stored Configuration and saves a connection string, registration data or a whole
 * updated configuration.
 */
namespace Garlario.IoTClient.Core.Domain;

public interface IConfigurationRepository : IBaseRepository
{
    Configuration GetConfiguration();

    Task<int> SaveConnectionStringAsync(string? connectionString);

    Task<int> SaveRegistrationDataAsync(RegistrationData registrationData);

    Task UpdateAsync(Configuration configuration);
}
