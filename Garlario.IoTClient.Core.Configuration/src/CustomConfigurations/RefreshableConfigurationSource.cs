/*
 * Plugs the custom provider into a configuration builder. Each Build call returns a new provider
 * that holds default values until it is refreshed.
 */
using Microsoft.Extensions.Configuration;

namespace Garlario.IoTClient.Core.Configuration.CustomConfigurations
{
    public class RefreshableConfigurationSource : IConfigurationSource
    {
        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            return new IoTClientConfigurationProvider();
        }
    }
}
