namespace Garlario.IoTClient.ReportingModule.Contracts
{
    /// <summary>
    /// Members take implicit values 0 to 16 in order, so inserting one shifts every later value.
    /// The name is sent to the cloud as text, so each member keeps its own value.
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
        OneView,
        Command,
        Event,
        HardwareInfo,
        ProcessingModuleInstrumentPerformanceQualification,
        Signal,
        SoftwareInfo,
        SystemConfiguration,
        UpdateInstrumentConfiguration
    }
}
