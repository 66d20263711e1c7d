using System;
using System.IO.Pipes;
using System.Text;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Services.Logging.Service;
using Garlario.MAP.Services.Logging.Service.Queueing;

namespace Garlario.MAP.Services.Logging.Client.ServiceClient
{
    /// <summary>
    ///     Forwards log entries utilizing a named pipe.
    /// </summary>
    internal class NamedPipeServiceConnection : ILoggingServiceConnection
    {
        public const string DefaultPipeName = "MAPLoggingPipe";

        private readonly SynchronisedQueue<string> _queue;
        private readonly NamedPipeClientStream _pipe;
        private readonly ApplicationInfoAppender _applicationInfoAppender;

        /// <summary>
        ///     Creates a client pipe stream to connect to the server pipe.
        /// </summary>
        internal NamedPipeServiceConnection(string pipeName, ApplicationInfoAppender applicationInfoAppender)
        {
            PreCondition.AssertNotNull(applicationInfoAppender, nameof(applicationInfoAppender));

            _applicationInfoAppender = applicationInfoAppender;
            _pipe = new NamedPipeClientStream(
                ".",
                pipeName,
                PipeDirection.Out
            );

            try
            {
                // wait max 20 sec (Timeout is in milliseconds) for connection to the pipe
                _pipe.Connect((int)TimeSpan.FromSeconds(20.0).TotalMilliseconds);
            }
            catch (Exception exception)
            {
                throw new Contracts.Services.Logging.Exceptions.LoggingUnavailableException(
                    "Unable to connect to named pipe at " + pipeName, exception);
            }

            // The queue is started only after a successful connect, so its worker never writes to
            // an unconnected pipe.
            _queue = new SynchronisedQueue<string>(WriteToPipe);
        }

        /// <summary>
        ///     Output the log event data and adds it to the queue to be processed.
        /// </summary>
        public void Write(XmlLogMessage xmlLogMessage)
        {
            // Formatting happens on the caller's thread; only the pipe write is deferred to the
            // queue thread.
            _queue.Add(xmlLogMessage.Format(_applicationInfoAppender.AddInfo));
        }

        /// <summary>
        ///     Disposes the queue and pipe stream.
        /// </summary>
        public void Dispose()
        {
            // The queue is drained before the pipe is closed, so entries already queued still get
            // written.
            _queue.Dispose();
            _pipe.Dispose();
        }

        /// <summary>
        ///     Writes the log event data to the pipe.
        /// </summary>
        private void WriteToPipe(string formattedMessage)
        {
            try
            {
                var encoded = Encoding.UTF8.GetBytes(formattedMessage);
                // In message mode each Write becomes one message, which the server reads as one
                // log entry.
                _pipe.Write(encoded, 0, encoded.Length);
            }
            catch (Exception exception)
            {
                // A failed write is reported only to the event log and the entry is lost, so the
                // queue thread keeps working.
                EventLogWriter.WriteException("Exception while processing a log entry", exception);
            }
        }
    }
}
