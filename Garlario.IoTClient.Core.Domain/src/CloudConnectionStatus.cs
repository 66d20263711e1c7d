namespace Garlario.IoTClient.Core.Domain;

/// <summary>
/// Connection state of the cloud module, published on the CloudConnectionStatus topic.
/// </summary>
public enum CloudConnectionStatus
{
    Disconnected,
    Connected,
    Disconnected_Retrying
}
