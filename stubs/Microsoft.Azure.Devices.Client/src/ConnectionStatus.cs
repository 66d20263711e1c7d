// Stand-in for the IoT hub device SDK (Microsoft.Azure.Devices.Client): connection status types and handler delegates.
namespace Microsoft.Azure.Devices.Client;

public enum ConnectionStatus
{
    Disconnected,
    Connected,
    Disconnected_Retrying,
    Disabled
}

public enum ConnectionStatusChangeReason
{
    Connection_Ok,
    Communication_Error,
    Client_Close
}

public enum TransportType
{
    Mqtt_WebSocket_Only
}

/// <summary>The stand-in hub is a folder, so the transport chosen does not change how it is reached.</summary>
public interface ITransportSettings
{
}

public delegate void ConnectionStatusChangesHandler(ConnectionStatus status, ConnectionStatusChangeReason reason);

public delegate Task ReceiveMessageCallback(Message message, object userContext);
