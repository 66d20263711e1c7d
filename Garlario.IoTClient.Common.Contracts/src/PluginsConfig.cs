/*
 * Groups configured plugins and applications into two lists, each starting empty when not
 * initialized.
 */
#nullable disable

using System.Collections.Generic;

namespace Garlario.IoTClient.Common.Contracts
{
    public class PluginsConfig
    {        
        public IList<Plugin> Plugins { get; init; } = new List<Plugin>();

        public IList<Application> Applications { get; init; } = new List<Application>();
    }
}
