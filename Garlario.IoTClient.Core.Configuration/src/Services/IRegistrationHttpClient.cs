/*
 * Abstraction for posting registration content with a token through a given HttpClient.
 */
namespace Garlario.IoTClient.Core.Configuration.Services
{
    public interface IRegistrationHttpClient
    {
        Task<HttpResponseMessage> PostAsync(HttpClient client, string token, string content);
    }
}
