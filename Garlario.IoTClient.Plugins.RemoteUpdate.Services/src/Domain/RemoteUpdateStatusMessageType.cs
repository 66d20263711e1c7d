/*
 * Names the two kinds of status message about remote updates.
 */
namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain
{
    public enum RemoteUpdateStatusMessageType
    {
        RemoteUpdateStatus, AnyAvailableRemoteUpdates
    }
}
