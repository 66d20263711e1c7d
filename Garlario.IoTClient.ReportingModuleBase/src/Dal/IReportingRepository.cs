using Garlario.IoTClient.ReportingModule.Contracts;

namespace Garlario.IoTClient.ReportingModuleBase.Dal;

public interface IReportingRepository : IDisposable
{
    /// <summary>
    /// Add a message waiting to be sent.
    /// </summary>
    ReportResult Add(ReportingMessage reportingMessage);

    /// <summary>
    /// Returns one batch, which may be empty; callers treat an empty list as nothing to send.
    /// </summary>
    IReadOnlyList<ReportingMessage> FetchMessagesWithHighestPriority();

    void RemoveRange(IList<Guid> reportingIds);
}
