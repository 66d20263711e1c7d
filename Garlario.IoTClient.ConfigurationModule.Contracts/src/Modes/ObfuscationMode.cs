/*
 * Base type for mode variants; its protected constructor blocks direct instantiation.
 */
namespace Garlario.IoTClient.ConfigurationModule.Contracts.Modes
{
    public class ObfuscationMode
    {
        protected ObfuscationMode()
        {
        }
    }
}
