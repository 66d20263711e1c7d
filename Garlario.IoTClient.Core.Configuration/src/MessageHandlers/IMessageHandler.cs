/*
 * Contract for handlers that process a named key/value update with its timestamp.
 */
namespace Garlario.IoTClient.Core.Configuration.MessageHandlers
{
    public interface IMessageHandler
    {
        string Name { get; }

        void Handle(string key, string value, DateTimeOffset dateTime);
    }
}
