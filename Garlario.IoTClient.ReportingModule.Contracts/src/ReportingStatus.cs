namespace Garlario.IoTClient.ReportingModule.Contracts
{
    /// <summary>
    /// Pending is 0, Completed 1 and Failed 2. DuplicateMessage is pinned to 4, so no member has 3.
    /// Success, Succeeded and Delivered are other names of Completed, Fail of Failed and Duplicated of
    /// DuplicateMessage; the numbers equal those of Core.Contracts.ReportingStatus.
    /// </summary>
    public enum ReportingStatus
    {
        Pending,
        Completed,
        Failed,
        DuplicateMessage = 4,
        NotConnected = 5,
        Success = Completed,
        Succeeded = Completed,
        Delivered = Completed,
        Fail = Failed,
        Duplicated = DuplicateMessage
    }
}
