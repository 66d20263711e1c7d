/*
 * Pairs a report id with its ReportingStatus; both are fixed at construction.
 */
namespace Garlario.IoTClient.Core.Contracts;

public class ReportResult
{
    public ReportResult(Guid id, ReportingStatus status)
    {
        Id = id;
        Status = status;
    }

    public Guid Id { get; }

    public ReportingStatus Status { get; }
}
