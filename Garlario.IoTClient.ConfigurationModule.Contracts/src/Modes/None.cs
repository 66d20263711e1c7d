/*
 * Mode variant with no data; the default for every Mode property.
 */
namespace Garlario.IoTClient.ConfigurationModule.Contracts.Modes
{
    public class None : ObfuscationMode
    {
    }
}
