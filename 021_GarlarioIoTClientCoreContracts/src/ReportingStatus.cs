namespace Garlario.IoTClient.Core.Contracts;

/// <summary>
/// A new or default-initialised ReportingStatus is Pending, since it comes first with value zero.
/// </summary>
public enum ReportingStatus
{
    Pending,
    Completed,
    Failed
}
