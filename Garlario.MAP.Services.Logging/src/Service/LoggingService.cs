/*
 * Decouples callers from the log writer through a synchronised queue whose items are passed to the
 * writer's Process method. Null or empty entries are dropped. A failure while enqueuing is
 * recorded in the event log and rethrown as LoggingUnavailableException, with the original as the
 * inner exception.
 */
using System;
using Garlario.MAP.Services.Logging.Service.Queueing;
using Garlario.MAP.Contracts.Services.Logging.Exceptions;

namespace Garlario.MAP.Services.Logging.Service
{
    internal class LoggingService : IDisposable
    {
        private readonly SynchronisedQueue<string> _logQueue;

        public LoggingService(IServerLogWriter logWriter)
        {
            _logQueue = new SynchronisedQueue<string>(logWriter.Process);
        }

        public void Dispose()
        {
            _logQueue.Dispose();
        }

        public void EnqueueLogEntry(string logEntry)
        {
            try
            {
                if (!string.IsNullOrEmpty(logEntry))
                {
                    _logQueue.Add(logEntry);
                }
            }
            catch (Exception e)
            {
                EventLogWriter.WriteException("Exception while enqueueing a log entry", e);
                throw new LoggingUnavailableException(e.Message, e);
            }
        }
    }
}
