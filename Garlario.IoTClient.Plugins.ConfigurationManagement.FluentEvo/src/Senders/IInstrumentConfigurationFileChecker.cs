/*
 * Supplies the path of the newest matching instrument configuration file.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders;

internal interface IInstrumentConfigurationFileChecker
{
    string GetNewestInstrumentConfigFilePath();
}
