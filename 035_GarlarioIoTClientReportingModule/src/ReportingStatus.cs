namespace Garlario.IoTClient.ReportingModule.Contracts
{
    /// <summary>
    /// Pending is 0, Completed 1 and Failed 2. DuplicateMessage is pinned to 4, so no member has 3.
    /// </summary>
    public enum ReportingStatus
    {
        Pending,
        Completed,
        Failed,
        DuplicateMessage = 4
    }
}
