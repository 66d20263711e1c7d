/*
 * Declares a Send operation that takes the target platform type.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

public interface IHardwareDataSender
{
    void Send(PlatformTypes platformType);
}
