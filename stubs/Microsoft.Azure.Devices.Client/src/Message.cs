// Stand-in for the IoT hub device SDK (Microsoft.Azure.Devices.Client): a device-to-cloud or cloud-to-device message.
namespace Microsoft.Azure.Devices.Client;

public class Message : IDisposable
{
    private readonly byte[] _body;

    public Message(byte[] byteArray)
    {
        _body = byteArray ?? throw new ArgumentNullException(nameof(byteArray));
    }

    public string? ContentType { get; set; }

    public string? ContentEncoding { get; set; }

    public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

    /// <summary>Names the inbox file of a received message, so CompleteAsync can mark it done.</summary>
    public string? LockToken { get; internal set; }

    public byte[] GetBytes() => _body;

    public void Dispose()
    {
    }
}
