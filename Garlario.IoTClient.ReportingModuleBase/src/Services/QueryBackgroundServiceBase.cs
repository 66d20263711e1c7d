/*
 * Runs one pass of a send loop: it fetches the highest-priority stored messages, sends them, and
 * deletes those the sender reports as Success or NotConnected. It then waits about one second when
 * nothing was fetched or nothing was deleted. Derived services pass in the repository and the
 * sender on each call.
 */
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.IoTClient.Common.Util.Wrappers;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.ReportingModuleBase.Dal;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.ReportingModuleBase.Services;

public abstract class QueryBackgroundServiceBase
{
    /// <summary>
    /// Wait length in seconds, used by both the log text and the timeout.
    /// </summary>
    private const int Delay = 1;

    private readonly ILoggingChannel _loggingChannel;
    private readonly ISemaphoreSlimWrapper _semaphoreSlimWrapper;

    protected QueryBackgroundServiceBase(
        ILoggingChannelFactory loggingChannelFactory,
        ISemaphoreSlimWrapperFactory semaphoreSlimeWrapperFactory)
    {
        PreCondition.AssertNotNull(loggingChannelFactory, nameof(loggingChannelFactory));
        PreCondition.AssertNotNull(semaphoreSlimeWrapperFactory, nameof(semaphoreSlimeWrapperFactory));

        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(QueryBackgroundServiceBase));
        _semaphoreSlimWrapper = semaphoreSlimeWrapperFactory.CreateSemeSemaphoreSlimWrapper();
    }

    protected async Task ProcessNextMessagesAsync(
        CancellationToken stoppingToken,
        IReportingRepository reportingRepository,
        IMessagesSender messagesSender)
    {
        var messages = reportingRepository.FetchMessagesWithHighestPriority();
        // Defaults to waiting, so an empty fetch also pauses instead of querying again at once.
        var shouldDelayNextQuery = true;

        if (messages.Count > 0)
        {
            shouldDelayNextQuery = await SendMessagesAsync(messages, reportingRepository, messagesSender).ConfigureAwait(false);
        }

        if (shouldDelayNextQuery)
        {
            _loggingChannel.Log(() => $"No message to send. Delay process for {Delay} second.", Severity.Info);
            await _semaphoreSlimWrapper.WaitAsync(TimeSpan.FromSeconds(Delay), stoppingToken).ConfigureAwait(false);
        }
    }

    private static async Task<bool> SendMessagesAsync(
        IReadOnlyList<ReportingMessage> messages,
        IReportingRepository reportingRepository,
        IMessagesSender messagesSender)
    {
        // Only results with Success or NotConnected count; a message with any other status stays
        // in the repository and can be fetched again on a later pass.
        var reportResults = (await messagesSender.SendMessagesAsync(messages).ConfigureAwait(false)).Where(
                d => d.Status is ReportingStatus.Success or ReportingStatus.NotConnected).
            ToList();

        if (reportResults.Any())
        {
            reportingRepository.RemoveRange(reportResults.Select(d => d.Id).ToList());

            // Returning false skips the delay, so the next pass queries straight after a batch was
            // removed.
            return false;
        }

        return true;
    }
}
