/*
 * Keeps draining stored reporting messages until its cancellation source is cancelled. Each pass
 * opens a fresh dependency-injection scope, resolves IReportingRepository from it, and lets the
 * base class's ProcessNextMessagesAsync hand the messages to the shared IMessagesSender.
 * StartFetchingDataAsync must run first, because it stores the token source that StopFetchingData
 * cancels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.IoTClient.InternalReportingModule.Interfaces;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.ReportingModuleBase.Dal;
using Garlario.IoTClient.ReportingModuleBase.Services;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.InternalReportingModule.Services
{
    /// <summary>
    ///     Queue pump of the IoT client: hands the stored messages, highest priority first, to the
    ///     <see cref="IMessagesSender" /> until fetching is stopped.
    /// </summary>
    public sealed class QueryBackgroundServiceForIoTClient
    : QueryBackgroundServiceBase, IQueryBackgroundService
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IMessagesSender _messagesSender;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Set by StartFetchingDataAsync and null until then, so a stop before any start does
        /// nothing.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public QueryBackgroundServiceForIoTClient(
            ILoggingChannelFactory loggingChannelFactory,
            ISemaphoreSlimWrapperFactory semaphoreSlimWrapperFactory,
            IServiceProvider serviceProvider,
            IMessagesSender messagesSender)
        : base(loggingChannelFactory, semaphoreSlimWrapperFactory)
        {
            _serviceProvider = serviceProvider;
            _messagesSender = messagesSender;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(QueryBackgroundServiceForIoTClient));
        }

        public async Task StartFetchingDataAsync(CancellationTokenSource token)
        {
            _cancellationTokenSource = token;

            // Cancellation is checked here between passes, and inside a pass through the token
            // handed to ProcessNextMessagesAsync.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // The reporting context is scoped, so each pass works on a fresh one.
                    using var scope = _serviceProvider.CreateScope();
                    var reportingRepository = scope.ServiceProvider.GetRequiredService<IReportingRepository>();
                    await ProcessNextMessagesAsync(token.Token, reportingRepository, _messagesSender).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    // Only a cancellation seen after a stop request ends the loop; an
                    // OperationCanceledException from any other source falls to the general
                    // handler, and the loop retries.
                    break;
                }
                catch (Exception exception)
                {
                    // A failed pass leaves the messages stored; they are fetched again on the next one.
                    _loggingChannel.LogException(() => "Cannot process the reporting messages", exception);
                    // The pause keeps a repeating failure from spinning the loop. It ignores the
                    // stop token, so a stop made during the pause takes effect after at most about
                    // a second.
                    await Task.Delay(TimeSpan.FromSeconds(1), CancellationToken.None).ConfigureAwait(false);
                }
            }
        }

        public void StopFetchingData() => _cancellationTokenSource?.Cancel();
    }
}
