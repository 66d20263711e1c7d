/*
 * Builds and owns the server-side logging pipeline: signer, rolling file stream, server log writer
 * and pipe server, all sharing one data store and configuration. Creating the factory opens the
 * first log file at once and starts a background job that finishes leftover files from earlier
 * runs. The pipe server is created but not started; callers start and stop it through
 * LoggingServer.
 */
using System;
using System.Threading.Tasks;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.TimeService;
using Garlario.MAP.Services.Logging.Service.Signing;

namespace Garlario.MAP.Services.Logging.Service
{
    public class LoggingServerFactory : IDisposable
    {
        private readonly ILogFileSigner _signer;
        private readonly ServerLogWriter _logWriter;
        private readonly LogFileStream _logFileStream;
        private readonly Task _task;
        private readonly LoggingServer _loggingServer;

        public ILoggingServer LoggingServer => _loggingServer;

        public LoggingServerFactory([NotNull] IDataStore dataStore,
            [NotNull] ISigningService signingService,
            [NotNull] IKeyGenerator keyGenerator,
            [NotNull] LoggingConfiguration configuration,
            [NotNull] ITimeService timeService)
        {
            PreCondition.AssertNotNull(dataStore, "IDataStore");
            PreCondition.AssertNotNull(signingService, "ISigningService");
            PreCondition.AssertNotNull(keyGenerator, "IKeyGenerator");
            PreCondition.AssertNotNull(configuration, nameof(configuration));
            PreCondition.AssertNotNull(timeService, nameof(timeService));

            _signer = new LogFileSigner(dataStore, signingService, keyGenerator);
            _logFileStream = new LogFileStream(dataStore, new FilenameProvider(timeService), _signer, configuration);
            _logWriter = new ServerLogWriter(dataStore, _logFileStream, timeService, new ApplicationInfoAppender(configuration));

            var logFileHouseKeeper = new LogFileHousekeeper(dataStore, _signer);
            // _logFileStream is assigned before the task starts, so CurrentFilename names the
            // newly opened file and the housekeeper skips it.
            _task = Task.Factory.StartNew(() => logFileHouseKeeper.CleanupOldUnzippedLogFiles(_logFileStream.CurrentFilename));

            _loggingServer = new LoggingServer(_logWriter);
        }

        public void Dispose()
        {
            // Housekeeping gets up to one minute to finish, and disposal continues after that even
            // if it is still running.
            _task.Wait(TimeSpan.FromMinutes(1));

            _loggingServer.Dispose();
            _logWriter.Dispose();
            // The stream is disposed before the signer because closing the stream enqueues the
            // final log file with the signer.
            _logFileStream.Dispose();
            _signer.Dispose();
        }
    }
}
