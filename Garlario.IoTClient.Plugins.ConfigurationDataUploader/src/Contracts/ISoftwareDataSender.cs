/*
 * Declares a Send operation that takes the target platform type.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

public interface ISoftwareDataSender
{
    void Send(PlatformTypes platformType);
}
