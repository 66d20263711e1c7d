/*
 * Holds the mode setting for user names; a new instance starts with None.
 */
using Garlario.IoTClient.ConfigurationModule.Contracts.Modes;

namespace Garlario.IoTClient.ConfigurationModule.Contracts
{
    public class UserNameObfuscation
    {
        public ObfuscationMode Mode { get; set; } = new None();
    }
}
