/*
 * Contract for registering an instrument by platform, serial number, size and token, returning the
 * outcome.
 */
namespace Garlario.IoTClient.Core.Configuration.Services
{
    public interface IRegistrationService
    {
        Task<RegistrationResult> RegisterAsync(string platform, string serialNumber, int instrumentSize, string token);
    }
}
