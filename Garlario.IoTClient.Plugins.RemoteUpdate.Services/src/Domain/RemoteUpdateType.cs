/*
 * Separates software updates from configuration updates; member names are used as text via
 * ToString.
 */
namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain
{
    public enum RemoteUpdateType
    {
        UPDATE_SOFTWARE, UPDATE_CONFIGURATION
    }
}
