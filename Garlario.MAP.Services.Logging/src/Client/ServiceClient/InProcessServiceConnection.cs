/*
 * Delivers log messages straight to a LoggingService built inside this process, with no pipe in
 * between. A LoggingServiceFactory owns that service and its file pipeline, and disposal is
 * delegated to it.
 */
using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.TimeService;
using Garlario.MAP.Services.Logging.Service;

namespace Garlario.MAP.Services.Logging.Client.ServiceClient
{
    /// <summary>
    ///     Forwards log entries to a <see cref="LoggingService" /> in the current process.
    /// </summary>
    internal sealed class InProcessServiceConnection : ILoggingServiceConnection
    {
        private readonly LoggingServiceFactory _loggingServiceFactory;
        private readonly ApplicationInfoAppender _applicationInfo;

        public InProcessServiceConnection(
            IDataStore dataStore,
            LoggingConfiguration configuration,
            ISigningService signingService,
            IKeyGenerator keyGenerator,
            ITimeService timeService)
        {
            _loggingServiceFactory = new LoggingServiceFactory(dataStore,
                configuration, signingService, keyGenerator, timeService);

            // Supplies the application details merged into each message when it is formatted.
            _applicationInfo = new ApplicationInfoAppender(configuration);
        }

        /// <inheritdoc />
        public void Write(XmlLogMessage xmlLogMessage)
        {
            // Formatting runs on the caller's thread, and the resulting text is handed to the
            // service's EnqueueLogEntry.
            _loggingServiceFactory.Service.EnqueueLogEntry(xmlLogMessage.Format(_applicationInfo.AddInfo));
        }

        /// <inheritdoc />
        public void Dispose() => _loggingServiceFactory.Dispose();
    }
}
