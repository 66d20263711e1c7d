/*
 * Result codes an installation can report, from failure to reboot states.
 */
namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain
{
    public enum InstallStatus
    {
        Fail = -1, Success = 0, RebootInitiated = 0x669, RebootRequired = 3010
    }
}
