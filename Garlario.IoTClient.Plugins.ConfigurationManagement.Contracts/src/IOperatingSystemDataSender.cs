/*
 * Declares one parameterless void operation with no input and no result.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

public interface IOperatingSystemDataSender
{
    void SendOsDataToMessageBus();
}
