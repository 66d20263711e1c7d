namespace Garlario.IoTClient.ReportingModule.Contracts
{
    /// <summary>
    /// Text is 0, so it is the default value of an unset ContentType.
    /// </summary>
    public enum ContentType
    {
        Text,
        File
    }
}
