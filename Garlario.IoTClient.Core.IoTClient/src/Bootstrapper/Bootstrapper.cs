/*
 * Sets up dependency injection, registers a logging configuration whose level comes from the data
 * folder, and opens a logging channel for itself. Start must run before CreateApplication, which
 * throws otherwise. CreateApplication then resolves IApplication from the same container and hands
 * it the container. Dispose runs only once and disposes the dependency injection starter it
 * created.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Newtonsoft.Json;
using Garlario.IoTClient.Core.Contracts.Models;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.Logging;

namespace Garlario.IoTClient.Core.IoTClient.Bootstrapper
{
    internal sealed class Bootstrapper : IDisposable
    {
        private bool _alreadyDisposed;
        private DependencyInjectionStarter _dependencyInjectionStarter;

        private ILoggingChannel _loggingChannel;

        [SuppressMessage("Performance", "CA1822:Mark members as static",
            Justification = "A different instance of the bootstrapper class should provide different instances")]
        internal IModuleRegistry Start()
        {
            _dependencyInjectionStarter = new DependencyInjectionStarter();
            var moduleRegistry = _dependencyInjectionStarter.SetupDependencyInjection();

            var configFileParentFolder = ApplicationFolders.GetDataFolder();

            // The level is registered before the logging channel factory is resolved below, so the
            // configuration is already in the registry at that point.
            moduleRegistry.RegisterInstance(new LoggingConfiguration(GetLogLevelFromConfigFile(configFileParentFolder)));

            var loggingChannelFactory =
                _dependencyInjectionStarter.DiContainer.Resolve<ILoggingChannelFactory>();

            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(Bootstrapper));

            return moduleRegistry;
        }

        public void Dispose()
        {
            if (_alreadyDisposed)
            {
                return;
            }

            // The flag is set before any cleanup, so a repeated call returns at once.
            _alreadyDisposed = true;

            // If Start never ran, both fields are null and Dispose neither logs nor disposes
            // anything.
            _loggingChannel?.Log(() => "Disposing bootstrapper", Severity.Debug);

            _dependencyInjectionStarter?.Dispose();
        }

        public IApplication CreateApplication()
        {
            if (_dependencyInjectionStarter == null)
            {
                throw new InvalidOperationException("Start() must be called first.");
            }

            var application = _dependencyInjectionStarter.DiContainer.Resolve<IApplication>();
            // The application receives OriginalDryIocContainer, not the DiContainer it was
            // resolved from.
            application.SetDiContainer(_dependencyInjectionStarter.OriginalDryIocContainer);

            return application;
        }

        /// <summary>
        /// Returns Info when the file is missing, when the JSON deserializes to null, or when
        /// LogLevel is anything other than the exact text "Debug" or "Info". For example, "debug"
        /// in lower case falls through to Info. Malformed JSON is not caught here.
        /// </summary>
        internal static Severity GetLogLevelFromConfigFile(string configFileParentFolder)
        {
            var logLevelConfigFilePath = Path.Combine(configFileParentFolder, "apploglevel.json");

            if (!File.Exists(logLevelConfigFilePath))
            {
                return Severity.Info;
            }

            LogLevelConfig? logLevelConfig;

            using (var streamReader = new StreamReader(logLevelConfigFilePath))
            {
                var json = streamReader.ReadToEnd();
                logLevelConfig = JsonConvert.DeserializeObject<LogLevelConfig>(json);
            }

            if (logLevelConfig is null)
            {
                return Severity.Info;
            }

            return logLevelConfig.LogLevel switch
            {
                nameof(Severity.Debug) => Severity.Debug,
                nameof(Severity.Info) => Severity.Info,
                _ => Severity.Info
            };
        }
    }
}
