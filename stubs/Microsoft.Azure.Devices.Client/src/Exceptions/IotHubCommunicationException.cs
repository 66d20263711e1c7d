// Stand-in for the IoT hub device SDK (Microsoft.Azure.Devices.Client): the error raised when the hub cannot be reached.
namespace Microsoft.Azure.Devices.Client.Exceptions;

public class IotHubCommunicationException : Exception
{
    public IotHubCommunicationException(string message, Exception? innerException = null)
        : base(message, innerException)
    {
    }
}
