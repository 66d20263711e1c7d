/*
 * Feeds a Domain.Configuration object into the .NET configuration system as flat
 * "IoTClient:Configuration:*" keys. Refresh stores a new object, Load copies its fields into the
 * provider's Data dictionary, and OnReload then signals change listeners. Without the OnReload
 * call, consumers bound to these keys would not see the new values.
 */
using Microsoft.Extensions.Configuration;
using System.Globalization;

namespace Garlario.IoTClient.Core.Configuration.CustomConfigurations
{
    public class IoTClientConfigurationProvider : ConfigurationProvider
    {
        private Domain.Configuration _configuration;

        public void Refresh(Domain.Configuration configuration)
        {
            this._configuration = configuration;
            Load();

            OnReload();
        }

        public override void Load() 
        {
            // Before the first Refresh the field is null, so a default Configuration supplies the
            // values.
            var configuration = _configuration ?? new Domain.Configuration();

            Data["IoTClient:Configuration:Alias"] = configuration.Alias;
            Data["IoTClient:Configuration:Platform"] = configuration.Platform;
            Data["IoTClient:Configuration:SerialNumber"] = configuration.SerialNumber;
            Data["IoTClient:Configuration:InstrumentSize"] = configuration.InstrumentSize.ToString(CultureInfo.CurrentCulture);
            Data["IoTClient:Configuration:ProxyHost"] = configuration.ProxyHost;
            Data["IoTClient:Configuration:ProxyPort"] = configuration.ProxyPort;
            Data["IoTClient:Configuration:ProxyUsername"] = configuration.ProxyUsername;
            Data["IoTClient:Configuration:ProxyPassword"] = configuration.ProxyPassword;
            Data["IoTClient:Configuration:ConnectionString"] = configuration.ConnectionString;
            Data["IoTClient:Configuration:CustomCertificatePath"] = configuration.CustomCertificatePath;
            Data["IoTClient:Configuration:HasRegistered"] = configuration.HasRegistered().ToString(CultureInfo.CurrentCulture);

            if (configuration.HasRegistered())
            {
                // Written only once registration has happened. For Platform "P1", SerialNumber
                // "123" and InstrumentSize 4 the id is "P1-123.4".
                Data["IoTClient:Configuration:InstrumentId"] = $"{configuration.Platform}-{configuration.SerialNumber}.{configuration.InstrumentSize}";
            }
        }
    }
}
