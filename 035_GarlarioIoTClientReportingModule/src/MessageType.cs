namespace Garlario.IoTClient.ReportingModule.Contracts
{
    /// <summary>
    /// Members take implicit values 0 to 8 in order, so inserting one shifts every later value.
    /// </summary>
    public enum MessageType
    {
        ReportingData,
        HardwareData,
        SoftwareData,
        SystemConfig,
        QcData,
        File,
        PropertyUpdate,
        RemoteUpdate,
        OneView
    }
}
