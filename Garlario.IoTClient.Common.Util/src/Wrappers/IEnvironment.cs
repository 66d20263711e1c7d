/*
 * Reads one environment variable by name, behind an interface.
 */
namespace Garlario.IoTClient.Common.Util.Wrappers
{
    public interface IEnvironment
    {
        string GetEnvironmentVariable(string variable);
    }
}
