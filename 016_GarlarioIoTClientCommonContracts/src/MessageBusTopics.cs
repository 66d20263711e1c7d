namespace Garlario.IoTClient.Common.Contracts
{
    /// <summary>
    /// Message bus topics the host subscribes to by name (nameof), e.g. a shutdown request.
    /// </summary>
    public enum MessageBusTopics
    {
        ShutdownIoTClient,
    }
}
