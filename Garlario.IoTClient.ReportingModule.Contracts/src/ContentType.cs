namespace Garlario.IoTClient.ReportingModule.Contracts
{
    /// <summary>
    /// Text is 0, so it is the default value of an unset ContentType.
    /// Only File carries a local file path; every other member is sent to the cloud as is.
    /// </summary>
    public enum ContentType
    {
        Text,
        File,
        Json,
        Application,
        Safe,
        Encrypted
    }
}
