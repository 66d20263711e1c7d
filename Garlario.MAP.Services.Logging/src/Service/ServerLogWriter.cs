/*
 * Writes formatted log entries to the log file stream after numbering them, and switches to
 * error-only logging while an AvailableSpaceGuard reports critical disk space. Process is the
 * single write path. The space callbacks and the internal Log helper also go through it, so their
 * notices are filtered and numbered like any other entry.
 */
using System;
using System.Globalization;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Contracts.Services.Logging.Exceptions;
using Garlario.MAP.Contracts.Services.TimeService;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.Logging.Service
{
    /// <summary>
    ///     Writes the log entries to a log file.
    /// </summary>
    internal class ServerLogWriter : IServerLogWriter
    {
        /// <summary>
        /// Attribute name whose empty placeholder in an entry is replaced by a running number.
        /// </summary>
        private const string MessageId = "MsgID";

        private readonly LogFileStream _logFileStream;

        private AvailableSpaceGuard _availableSpaceGuard;
        /// <summary>
        /// Grows only for entries that are actually written, because suppressed entries return
        /// before numbering.
        /// </summary>
        private int _messageIdCounter;
        private bool _suppressNonErrorMessages;
        private readonly ApplicationInfoAppender _applicationInfoAppender;
        /// <summary>
        /// Text searched for in an entry to recognise Error severity, i.e. Severity="Error".
        /// </summary>
        private readonly string _severityError = $"Severity=\"{Severity.Error}\"";

        internal ServerLogWriter(
            IDataStore dataStore,
            LogFileStream logFileStream,
            ITimeService timeService,
            ApplicationInfoAppender applicationInfoAppender)
        {
            PreCondition.AssertNotNull(dataStore, nameof(dataStore));
            PreCondition.AssertNotNull(logFileStream, nameof(logFileStream));
            PreCondition.AssertNotNull(timeService, nameof(timeService));
            PreCondition.AssertNotNull(applicationInfoAppender, nameof(applicationInfoAppender));

            _logFileStream = logFileStream;
            _applicationInfoAppender = applicationInfoAppender;
            _availableSpaceGuard = new AvailableSpaceGuard(
                dataStore,
                timeService,
                OnSpaceBecomingCritical,
                OnSpaceBecomingUncritical);
        }

        /// <summary>
        ///     Writes the specified log entry to the log file.
        /// </summary>
        public void Process(string logEntry)
        {
            try
            {
                // While suppression is on, any entry without the Error severity attribute is
                // dropped without notice.
                if (_suppressNonErrorMessages && !logEntry.Contains(_severityError))
                {
                    return;
                }

                _logFileStream.WriteLogEntry(ReplacePlaceholders(logEntry));
            }
            catch (Exception exception)
            {
                // The failure is recorded in the event log and rethrown as
                // LoggingUnavailableException, so callers see logging as unavailable.
                EventLogWriter.WriteException("Exception while processing a log entry", exception);
                throw new LoggingUnavailableException(exception.Message, exception);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _availableSpaceGuard?.Dispose();
            _availableSpaceGuard = null;
        }

        private string ReplacePlaceholders(string logEntry)
        {
            // Example: MsgID="" becomes MsgID="7" in the seventh written entry; every occurrence
            // within one entry gets the same number.
            return logEntry.Replace(Placeholder(MessageId), EntryInQuote(MessageId, GetMessageIdString()));
        }

        private string Placeholder(string name)
        {
            return EntryInQuote(name, string.Empty);
        }

        private static string EntryInQuote(string name, string entry)
        {
            return name + "=\"" + entry + "\"";
        }

        private string GetMessageIdString()
        {
            _messageIdCounter++;
            return _messageIdCounter.ToString(CultureInfo.InvariantCulture);
        }

        private void OnSpaceBecomingCritical()
        {
            // Logged before suppression starts; as an Error entry it would pass either way.
            Log("Caution: Only Error messages will be logged since disk space has reached a critical size", Severity.Error);
            _suppressNonErrorMessages = true;
        }

        private void OnSpaceBecomingUncritical()
        {
            // Suppression is lifted first so that this Info notice is not itself dropped.
            _suppressNonErrorMessages = false;
            Log("Enough disk space is available. Logging is performed normally.", Severity.Info);
        }

        private void Log(string message, Severity severity)
        {
            // Formatted with ActivityId.None and the writer's own channel name, then written
            // through Process like any other entry.
            var logMessage = new XmlLogMessage("ServerLogWriter", () => message, ActivityId.None, null, severity);

            Process(logMessage.Format(_applicationInfoAppender.AddInfo));
        }
    }
}
