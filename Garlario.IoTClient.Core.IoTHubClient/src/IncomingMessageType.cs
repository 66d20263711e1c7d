namespace Garlario.IoTClient.Core.IoTHubClient;

/// <summary>
/// Names of the kinds of cloud message content. The data-type members each map to a message
/// contract type, and File maps to FileUploadMessage. PropertyUpdate, RemoteUpdate and
/// IntrospectData map to update and introspection messages. Incoming messages are routed by their
/// string MessageType, which is used directly as the bus topic rather than parsed into this enum.
/// </summary>
public enum IncomingMessageType
{
    /// <summary>
    /// Defines the type of message as <see cref="ReportingModule.Contracts.ReportingMessage"/>.
    /// </summary>
    ReportingData,

    /// <summary>
    /// Defines the type of message as <see cref="Contracts.HardwareModule.HardwareMessage"/>.
    /// </summary>
    HardwareData,

    /// <summary>
    /// Defines the type of message as <see cref="Contracts.SoftwareModule.SoftwareMessage"/>.
    /// </summary>
    SoftwareData,

    /// <summary>
    /// Defines the type of message as <see cref="Contracts.SystemConfigurationModule.SystemConfigurationMessage"/>.
    /// </summary>
    SystemConfig,

    /// <summary>
    /// Defines the type of message as <see cref="Contracts.ReagentsModule.ReagentsMessage"/>.
    /// </summary>
    QcData,



    /// <summary>
    /// Defines the type of message as <see cref="FileUploadMessage"/>.
    /// </summary>
    File,



    /// <summary>
    /// Defines the type of message as <see cref="Contracts.Updates.PropertyUpdateMessage"/>.
    /// </summary>
    PropertyUpdate,

    /// <summary>
    /// Defines the type of message as <see cref="Contracts.Updates.RemoteUpdateMessage"/>.
    /// </summary>
    RemoteUpdate,

    /// <summary>
    /// Defines the type of message as <see cref="IntrospectDataMessage"/>.
    /// </summary>
    IntrospectData
}
