/*
 * Lists the stages an update package can pass through.
 */
namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain
{
    public enum RemoteUpdateStatus
    {
        /// <summary>
        /// Values do not follow declaration order, so any conversion to or from int must use these
        /// explicit numbers, not position.
        /// </summary>
        Unknown = -1,
        New = 0,
        InProgress = 2,
        Available = 6,
        Downloading = 7,
        Downloaded = 1,
        ReadyForUpdate = 5,
        Notified = 8,
        Installing = 9,
        Completed = 3,
        Failed = 4,
        StandBy = 10
    }
}
