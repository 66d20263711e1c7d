/*
 * Declares one parameterless Send operation for the uploader module.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

public interface IConfigurationDataUploaderModule
{
    void Send();
}
