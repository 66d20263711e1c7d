/*
 * Holds the mode setting for run names, defaulting to None until assigned.
 */
using Garlario.IoTClient.ConfigurationModule.Contracts.Modes;

namespace Garlario.IoTClient.ConfigurationModule.Contracts
{
    public class RunNameObfuscation
    {
        public ObfuscationMode Mode { get; set; } = new None();
    }
}
