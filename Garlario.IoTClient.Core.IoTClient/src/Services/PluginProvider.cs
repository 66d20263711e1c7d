/*
 * Builds absolute paths of plugin entry assemblies from configuration. The root comes from
 * PluginsPath, the per-plugin entry points from the PluginsConfig section, and the selection key
 * from IoTClient:Configuration:Platform. Each plugin contributes at most one path, and the list is
 * empty when either required setting is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Garlario.IoTClient.Common.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.IoTClient.Services
{
    /// <summary>
    /// Retrieves the entry points of all plugins given in the <see cref="IConfiguration"/>.
    /// This class is intended for use within the IoT Client only!
    /// </summary>
    public class PluginProvider
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly IConfiguration _configuration;

        public PluginProvider(ILoggingChannelFactory loggingChannelFactory, IConfiguration configuration)
        {
            ArgumentNullException.ThrowIfNull(loggingChannelFactory, nameof(loggingChannelFactory));
            ArgumentNullException.ThrowIfNull(configuration, nameof(configuration));
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(PluginProvider));
            _configuration = configuration;
        }

        /// <summary>
        /// Retrieves entry points of all plugins given in the <see cref="IConfiguration"/>.
        /// </summary>
        /// <returns>The entry points of all plugins or an empty list.</returns>
        public ICollection<string> GetPluginEntryPoints()
        {
            var pluginEntryPoints = new List<string>();
            var pluginPath = _configuration["PluginsPath"];
            // Only a missing key stops here; an empty value passes this check.
            if (pluginPath == null)
            {
                _loggingChannel.Log(() => "'PluginsPath' is not set. Therefore no plugins will be loaded.", Severity.Error);
                return pluginEntryPoints;
            }

            var pluginSection = _configuration.GetSection("PluginsConfig");
            // Binding returns null when the section holds no values, and the pattern check below
            // then fails.
            var pluginsConfigObject = pluginSection.Get(typeof(PluginsConfig));
            if (pluginsConfigObject is not PluginsConfig pluginsConfig)
            {
                this._loggingChannel.Log(() => $"'{nameof(PluginsConfig)}' is not set. Therefore no plugins will be loaded.", Severity.Error);
                return pluginEntryPoints;
            }
            // A relative PluginsPath is resolved against the current working directory.
            var fullPath = Path.GetFullPath(pluginPath);
            // May be null, in which case no key equals it and only "AllPlatforms" entries can
            // match.
            var platform = _configuration["IoTClient:Configuration:Platform"];

            foreach (var module in pluginsConfig.Plugins)
            {
                var entryPointKeyValuePair = GetEndPoint(module, platform);
                if (entryPointKeyValuePair.Value != null)
                {
                    pluginEntryPoints.Add(Path.Combine(fullPath, entryPointKeyValuePair.Value));
                }
            }

            return pluginEntryPoints;
        }

        private static KeyValuePair<string, string> GetEndPoint(Plugin module, string platform)
        {
            // Takes the first entry, in EntryPoints' enumeration order, whose key is the platform
            // or "AllPlatforms". For example, with platform "Windows" and entries "AllPlatforms"
            // then "Windows", the "AllPlatforms" entry is chosen. If nothing matches, the default
            // pair has a null Value, which the caller skips.
            return module.EntryPoints.FirstOrDefault(d => d.Key.Equals(platform, StringComparison.InvariantCulture) || d.Key == "AllPlatforms");
        }
    }
}
