namespace Garlario.IoTClient.Core.Contracts;

/// <summary>
/// A new or default-initialised ReportingStatus is Pending, since it comes first with value zero.
/// Success and Succeeded are other names of Completed; the numbers equal those of
/// ReportingModule.Contracts.ReportingStatus, so a cast converts one to the other.
/// </summary>
public enum ReportingStatus
{
    Pending,
    Completed,
    Failed,
    Success = Completed,
    Succeeded = Completed
}
