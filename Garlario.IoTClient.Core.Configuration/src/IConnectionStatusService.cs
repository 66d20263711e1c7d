namespace Garlario.IoTClient.Core.Configuration
{
    /// <summary>
    /// Holds the connection status information.
    /// </summary>
    public interface IConnectionStatusService
    {
        /// <summary>
        /// Determines if an internet connection exists.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        /// <returns>True, if an internet connection exists, otherwise false.</returns>
        Task<bool> InternetConnectionIsAvailableAsync(CancellationToken token);

        /// <summary> Connection status for the Garlario cloud.</summary>
        Domain.CloudConnectionStatus CloudConnectionStatus { get; }
    }
}
