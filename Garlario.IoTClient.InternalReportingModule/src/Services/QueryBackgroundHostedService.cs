using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Garlario.IoTClient.InternalReportingModule.Interfaces;

namespace Garlario.IoTClient.InternalReportingModule.Services
{
    /// <summary>
    ///     Runs the queue pump while the host runs.
    /// </summary>
    public sealed class QueryBackgroundHostedService : IHostedService
    {
        private readonly IQueryBackgroundService _queryBackgroundService;

        public QueryBackgroundHostedService(IQueryBackgroundService queryBackgroundService)
        {
            _queryBackgroundService = queryBackgroundService;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // The pump runs in the background, so startup does not wait for it.
            _ = Task.Run(() => _queryBackgroundService.StartFetchingDataAsync(new CancellationTokenSource()), CancellationToken.None);
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            _queryBackgroundService.StopFetchingData();
            return Task.CompletedTask;
        }
    }
}
