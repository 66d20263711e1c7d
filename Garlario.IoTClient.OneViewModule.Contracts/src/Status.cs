/*
 * Outcome codes; Success, the first member, is the default zero value.
 */
namespace Garlario.IoTClient.OneViewModule.Contracts
{
    public enum Status
    {
        Success,
        IoTClientNotRegistered,
        TimeOut,
        Error
    }
}
