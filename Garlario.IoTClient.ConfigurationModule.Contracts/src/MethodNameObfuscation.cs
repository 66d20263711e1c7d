/*
 * Holds one mode setting for method names, starting as None until replaced.
 */
using Garlario.IoTClient.ConfigurationModule.Contracts.Modes;

namespace Garlario.IoTClient.ConfigurationModule.Contracts
{
    public class MethodNameObfuscation
    {
        public ObfuscationMode Mode { get; set; } = new None();
    }
}
