/*
 * Supplies the path of the hardware info file, or an empty string.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders
{
    public interface IHardwareFileChecker
    {
        string GetHardwareInfoFilePath();
    }
}
