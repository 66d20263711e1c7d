/*
 * Describes an application: plugin details plus a path to its icon.
 */
#nullable disable

namespace Garlario.IoTClient.Common.Contracts
{
    public sealed class Application : Plugin
    {        
        public string IconPath { get; init; } = string.Empty;
    }
}
