/*
 * Declares a single parameterless Send that takes no data and returns no result.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

public interface IConfigurationHardwareSender
{
    void Send();
}
