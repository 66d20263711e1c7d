using System.Threading;
using System.Threading.Tasks;

namespace Garlario.IoTClient.InternalReportingModule.Interfaces
{
    /// <summary>
    ///     Internal Reporting query background service to fetch the message from the database
    /// </summary>
    public interface IQueryBackgroundService
    {
        /// <summary>
        ///     Starts to fetch the message from the database
        /// </summary>
        /// <param name="token">cancellation token</param>
        /// <returns>task of the fetching operation</returns>
        Task StartFetchingDataAsync(CancellationTokenSource token);

        /// <summary>
        ///     Wait while the fetching the data when the channel is not available
        /// </summary>
        void StopFetchingData();
    }
}
