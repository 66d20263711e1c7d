/*
 * Writes formatted log entries to a LogFileStream and stamps each written entry with a running
 * message number. While disk space is critical, it drops every entry that is not marked as an
 * error. An AvailableSpaceGuard calls back into the writer when space crosses its limits, and
 * those callbacks flip the suppression flag and log a notice through the same Process path.
 * Dispose releases only the guard; the stream is left alone.
 */
using System;
using System.Globalization;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Contracts.Services.Logging.Configuration;
using Garlario.MAP.Contracts.Services.Logging.Exceptions;

namespace Garlario.MAP.Services.Logging.Service
{
    internal class LogWriter : IDisposable
    {
        /// <summary>
        /// An entry must contain this exact text to receive a number. Every occurrence in one entry
        /// gets the same number, and entries without it are written unchanged but still advance the
        /// counter.
        /// </summary>
        internal const string MessageIdPlaceholder = "MsgID=\"\"";

        private readonly LogFileStream _logFileStream;

        private AvailableSpaceGuard _availableSpaceGuard;

        private int _messageIdCounter;

        private bool _supressNonErrorMessages;

        private readonly string _severityError = string.Format("Severity=\"{0}\"", Severity.Error);

        public LogWriter(LogFileStream logFileStream, LoggingConfiguration loggingConfiguration)
        {
            _logFileStream = logFileStream;

            _availableSpaceGuard = new AvailableSpaceGuard(OnSpaceBecomingCritical, OnSpaceBecomingUncritical, loggingConfiguration);
        }   

        public void Dispose()
        {
            _availableSpaceGuard?.Dispose();
            _availableSpaceGuard = null;
        }

        public void Process(string logEntry)
        {
            try
            {
                // This is a plain substring test, so during critical space an entry passes only if
                // Severity="Error" appears anywhere in its text.
                if (!_supressNonErrorMessages || logEntry.Contains(_severityError))
                {
                    _logFileStream.WriteLogEntry(ReplaceMessageId(logEntry));
                }
            }
            catch (Exception exc)
            {
                // Any failure, including one from the stream, is recorded in the event log and
                // then rethrown as LoggingUnavailableException with the original as inner
                // exception.
                EventLogWriter.WriteException("Exception while processing a log entry", exc);
                throw new LoggingUnavailableException(exc.Message, exc);
            }
        } 

        private string ReplaceMessageId(string logEntry)
        {
            return logEntry.Replace(MessageIdPlaceholder, string.Format("MsgID=\"{0}\"", GetMessageIdString()));
        }

        private string GetMessageIdString()
        {
            // The counter starts at 0, so the first written entry gets MsgID="1". Suppressed
            // entries never reach here, so they use no numbers.
            _messageIdCounter++;
            return _messageIdCounter.ToString(CultureInfo.InvariantCulture);
        }   

        private void OnSpaceBecomingCritical()
        {
            // The notice is logged before the flag is set, so it is written even though it would
            // pass the filter anyway as an Error.
            Log("Caution: Only Error messages will be logged since disk space has reached a critical size", Severity.Error);
            _supressNonErrorMessages = true;
        }

        private void OnSpaceBecomingUncritical()
        {
            // The flag is cleared first, otherwise this Trace notice would be dropped by the
            // filter.
            _supressNonErrorMessages = false;
            Log("Enough disk space is available. Logging is performed normally.", Severity.Trace);
        }

        private void Log(string message, Severity severity)
        {
            var xmlLogMessage = new XmlLogMessage("LogWriter", () => message, ActivityId.None, null, severity);
            Process(xmlLogMessage.Format());
        }
    }
}
