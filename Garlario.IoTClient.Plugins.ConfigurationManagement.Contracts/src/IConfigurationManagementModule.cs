namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    /// <summary>
    /// The plug-in's send cycle; resolving it starts the sends.
    /// </summary>
    public interface IConfigurationManagementModule
    {
    }
}
