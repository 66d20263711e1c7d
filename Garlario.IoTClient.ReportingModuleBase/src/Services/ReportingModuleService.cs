/*
 * Accepts reporting messages and stores them through one repository, turning a null message or any
 * storage exception into a Failed ReportResult rather than throwing. Disposing the service
 * disposes that repository.
 */
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.ReportingModuleBase.Dal;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.ReportingModuleBase.Services;

public sealed class ReportingModuleService : IReporting, IDisposable
{
    private readonly IReportingRepository _reportingRepository;
    private readonly ILoggingChannel _loggingChannel;

    public ReportingModuleService([NotNull] IReportingRepository reportingRepository, [NotNull] ILoggingChannelFactory loggingChannelFactory)
    {
        _reportingRepository = reportingRepository;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ReportingModuleService));
    }

    public ReportResult Report(ReportingMessage reportingMessage)
    {
        // A null message has no Id, so the failure is reported under Guid.Empty.
        if (reportingMessage == null)
        {
            return new ReportResult(Guid.Empty, ReportingStatus.Failed, "ReportingMessage cannot be null");
        }

        try
        {
            // This singleton hands one repository, and so one DbContext, to every gRPC stream and bus
            // publisher, and a DbContext cannot serve concurrent calls.
            lock (_reportingRepository)
            {
                return _reportingRepository.Add(reportingMessage);
            }
        }
        catch (Exception e)
        {
            _loggingChannel.LogException(() => $"Error adding reporting message in the database {e.Message}", e);

            // The exception is logged and its text returned under the message's own Id, so the
            // caller can match the failure to what it sent.
            return new ReportResult(reportingMessage.Id, ReportingStatus.Failed, e.Message);
        }
    }

    public void Dispose()
    {
        _reportingRepository.Dispose();
    }
}
