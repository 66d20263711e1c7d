using System;
using System.Threading.Tasks;
using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.TimeService;
using Garlario.MAP.Services.Logging.Service.Signing;

namespace Garlario.MAP.Services.Logging.Service
{
    /// <summary>
    ///     Provides a logging service based on the given configuration. Ensures that the current log file is compressed and
    ///     signed on start up.
    /// </summary>
    internal class LoggingServiceFactory : IDisposable
    {
        private readonly ILogFileSigner _logFileSigner;
        private readonly LogFileStream _logFileStream;
        private readonly IServerLogWriter _logWriter;
        private readonly Task _task;

        /// <summary>
        ///     Gets the logging service.
        /// </summary>
        public LoggingService Service { get; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LoggingServiceFactory" /> class.
        /// </summary>
        public LoggingServiceFactory(
            IDataStore dataStore,
            LoggingConfiguration configuration,
            ISigningService signingService,
            IKeyGenerator keyGenerator,
            ITimeService timeService)
        {
            _logFileSigner = new LogFileSigner(dataStore, signingService, keyGenerator);
            // The stream gets the signer so that finished log files can be handed off for signing
            // and compression.
            _logFileStream = new LogFileStream(
                dataStore,
                new FilenameProvider(timeService),
                _logFileSigner,
                configuration);

            _logWriter = new ServerLogWriter(dataStore, _logFileStream, timeService, new ApplicationInfoAppender(configuration));

            // delay the house keeping in Task to improve the start up performance
            var logFileHouseKeeper = new LogFileHousekeeper(dataStore, _logFileSigner);
            // Housekeeping runs on a thread-pool task so start-up does not block on it; the
            // current filename is passed so the active file is left alone.
            _task = Task.Factory.StartNew(
                () => { logFileHouseKeeper.CleanupOldUnzippedLogFiles(_logFileStream.CurrentFilename); });

            Service = new LoggingService(_logWriter);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Wait for the Housekeeping task to be finished
            _task.Wait(TimeSpan.FromMinutes(1.0));

            // The service is disposed before the writer, stream and signer it depends on, so
            // teardown runs from the outermost consumer inward.
            Service.Dispose();
            _logWriter.Dispose();
            _logFileStream.Dispose();
            _logFileSigner.Dispose();
        }
    }
}
