/*
 * Runs plugin loading in three stages, in the order Application calls them. RegisterPlugins
 * registers the directory of each configured entry assembly with the module registry.
 * InstantiatePlugins builds a container from that registry, resolves every IPlugin, and lets each
 * add services to the host's collection before the host is built. StartPlugins, after the build,
 * loads configuration once in a scope and then starts each plugin. Errors in the first two stages
 * are logged and swallowed; StartPlugins lets exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Core.Configuration;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.IoTClient.Services
{
    internal class PluginService : IPluginService
    {
        /// <summary>
        /// Used only by StartPlugins to open a scope for the configuration service.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private readonly ILoggingChannel _loggingChannel;

        public PluginService(ILoggingChannelFactory loggingChannelFactory, IServiceProvider serviceProvider)
        {
            ArgumentNullException.ThrowIfNull(loggingChannelFactory, nameof(loggingChannelFactory));
            ArgumentNullException.ThrowIfNull(serviceProvider, nameof(serviceProvider));
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(PluginService));
            _serviceProvider = serviceProvider;
        }

        public void RegisterPlugins(IModuleRegistry moduleRegistry, IConfiguration configuration)
        {
            ArgumentNullException.ThrowIfNull(moduleRegistry, nameof(moduleRegistry));
            ArgumentNullException.ThrowIfNull(configuration, nameof(configuration));
            List<string> entryPoints = GetEntryPointsOfPlugins(configuration);
            // An empty list covers a missing PluginsPath, a missing PluginsConfig, or no plugin
            // with a matching entry point.
            if (entryPoints.Count == 0)
            {
                _loggingChannel.Log(() => "List of plugin endpoints empty. No plugins will be loaded.", Severity.Error);
                return;
            }

            foreach (string entryPoint in entryPoints)
            {
                // The directory is registered, not the file, so two entry points in one folder
                // register that folder twice.
                var directoryToRegister = GetParentDirectory(entryPoint);
                if (!Directory.Exists(directoryToRegister))
                {
                    _loggingChannel.Log(() => $"Directory to register '{directoryToRegister}' does not exist! Registration of this folder will be skipped.", Severity.Error);
                    continue;
                }
                // Each directory has its own try block, so one failing folder does not stop
                // registration of the rest.
                try
                {
                    moduleRegistry.RegisterDirectory(directoryToRegister);
                    _loggingChannel.Log(() => $"Plug-in '{entryPoint}' registered successfully.", Severity.Debug);
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() => $"Registration of plugin folder: '{directoryToRegister}' failed! Therefore it will be skipped.", ex);
                }
            }
        }
        public List<IPlugin> InstantiatePlugins(IModuleRegistry moduleRegistry, IServiceCollection serviceCollection)
        {
            ArgumentNullException.ThrowIfNull(moduleRegistry, nameof(moduleRegistry));
            ArgumentNullException.ThrowIfNull(serviceCollection, nameof(serviceCollection));
            List<IPlugin> listOfPlugins = new List<IPlugin>();
            try
            {
                // This container is built from the module registry and is separate from the host's
                // DryIoc container.
                var container = moduleRegistry.CreateContainer();
                listOfPlugins = container.ResolveAll<IPlugin>().ToList();
                // If a Register call throws, the catch below logs it and the list returned still
                // holds all resolved plugins. If CreateContainer or ResolveAll throws, the
                // returned list is empty.
                RegisterAdditionalReferencesOfPlugins(listOfPlugins, serviceCollection);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Instantiation of plugins failed!", ex);
            }

            return listOfPlugins;
        }
        public void StartPlugins(List<IPlugin> pluginsToStart, IEndpointRouteBuilder endpointRouteBuilder)
        {
            ArgumentNullException.ThrowIfNull(pluginsToStart, nameof(pluginsToStart));
            ArgumentNullException.ThrowIfNull(endpointRouteBuilder, nameof(endpointRouteBuilder));
            // With no plugins, configuration is not loaded either.
            if (pluginsToStart.Count == 0)
            {
                _loggingChannel.Log(() => "Given list of plugins is empty. No plugins will be started.", Severity.Debug);
                return;
            }
            // The scope lets a scoped IConfigurationService be resolved and disposed.
            // GetConfiguration completes before any plugin starts.
            using (var serviceScope = _serviceProvider.CreateScope())
            {
                var configurationService = serviceScope.ServiceProvider.GetRequiredService<IConfigurationService>();
                configurationService.GetConfiguration();
            }
            foreach (var plugin in pluginsToStart)
            {
                // Plugins start in list order; an exception here propagates and leaves later
                // plugins unstarted.
                plugin.Start(endpointRouteBuilder);
            }
        }

        private List<string> GetEntryPointsOfPlugins(IConfiguration configuration)
        {
            var pluginEntryPoints = new List<string>();
            var pluginPath = configuration["PluginsPath"];
            if (pluginPath == null)
            {
                _loggingChannel.Log(() => "'PluginsPath' is not set. Therefore no plugins will be loaded.", Severity.Error);
                return pluginEntryPoints;
            }

            var pluginSection = configuration.GetSection("PluginsConfig");
            var pluginsConfigObject = pluginSection.Get(typeof(PluginsConfig));
            if (pluginsConfigObject is not PluginsConfig pluginsConfig)
            {
                this._loggingChannel.Log(() => $"'{nameof(PluginsConfig)}' is not set. Therefore no plugins will be loaded.", Severity.Error);
                return pluginEntryPoints;
            }
            var fullPath = Path.GetFullPath(pluginPath);
            var platform = configuration["IoTClient:Configuration:Platform"];

            foreach (var module in pluginsConfig.Plugins)
            {
                // Same selection rule as PluginProvider.GetEndPoint: the first key equal to the
                // platform or "AllPlatforms" wins, and a null Value is skipped.
                var entryPointKeyValuePair = module.EntryPoints.FirstOrDefault(d => d.Key.Equals(platform, StringComparison.InvariantCulture) || d.Key == "AllPlatforms");
                if (entryPointKeyValuePair.Value != null)
                {
                    pluginEntryPoints.Add(Path.Combine(fullPath, entryPointKeyValuePair.Value));
                }
            }

            return pluginEntryPoints;
        }
        private static void RegisterAdditionalReferencesOfPlugins(List<IPlugin> listOfPlugins, IServiceCollection serviceCollection)
        {
            foreach (var plugin in listOfPlugins)
            {
                // Called in list order, while the service collection can still be modified before
                // the host is built.
                plugin.Register(serviceCollection);
            }
        }
        private static string GetParentDirectory(string absolutePathOfAssembly)
        {
            var fileInfo = new FileInfo(absolutePathOfAssembly);
            // For example, "/opt/plugins/Alpha/Alpha.dll" yields "/opt/plugins/Alpha".
            return fileInfo.DirectoryName;
        }
    }
}
