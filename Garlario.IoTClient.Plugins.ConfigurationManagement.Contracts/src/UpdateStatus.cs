/*
 * Twelve update states: progress states such as New, Downloaded, Extracted, ReadyForUpdate and
 * Completed, and several failure states. Values are numbered 0 to 11 in declaration order, so
 * reordering changes their integer values.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    public enum UpdateStatus
    {
        New,
        Downloaded,
        DownloadFailed,
        Completed,
        Failed,
        ReadyForUpdate,
        CorruptedFile,
        UpdateInfoNoExist,
        IntegrityCheckFailed,
        Extracted,
        PackagesValidationFailed,
        UpdatingUpdaterAppFailed,
    }
}
