/*
 * Six platform kinds, passed to ISoftwareFinder.Get as its only argument.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    public enum PlatformType
    {
        FluentEvo,
        Spark,
        D300,
        Universal,
        Preinstaller,
        NukkiPreinstaller
    }
}
