/*
 * Two message kinds, software update and configuration update, carried by StatusMessage.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    public enum MessageType
    {
        UPDATE_SOFTWARE,
        UPDATE_CONFIGURATION
    }
}
