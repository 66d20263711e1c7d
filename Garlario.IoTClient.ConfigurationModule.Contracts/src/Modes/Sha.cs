/*
 * Mode variant with no data, told apart from None only by type.
 */
namespace Garlario.IoTClient.ConfigurationModule.Contracts.Modes
{
    public class Sha : ObfuscationMode
    {
    }
}
