namespace Garlario.IoTClient.ReportingModule.Contracts
{
    /// <summary>
    /// High is 0, so it is the default, and an ascending numeric sort puts High first.
    /// Normal and MediumPriority are other names of Medium.
    /// </summary>
    public enum Priority
    {
        High,
        Medium,
        Low,
        Normal = Medium,
        MediumPriority = Medium
    }
}
