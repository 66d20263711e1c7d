using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.Logging.Service.PipeConnection
{
    /// <summary>
    ///     Accepts connections on a named pipe and creates a dedicated pipe reader for each one.
    /// </summary>
    internal class PipeConnector : IDisposable
    {
        private readonly CancellationTokenSource _cancellationSource;
        private readonly string _endpointPath;
        private readonly Action<string> _receiveCallback;
        private readonly List<PipeReader> _pipeReaders = new List<PipeReader>();
        private readonly Task _task;

        /// <summary>Creates a named pipe and starts listening for connections and then reads data.</summary>
        /// <param name="receiveCallback">The callback that receives the data read from the client.</param>
        /// <param name="endpointPath">
        ///     Sets the name of the pipe. Specify a name that meets all the requirements of the named pipes.
        ///     See the CreateFile method in the Windows API for naming the pipe path.
        ///     Specify the path of the named pipe to open. The named pipe must be locally accessible.
        ///     In NamedPipeServerStream this value is used to create an instance of a Windows named pipe.
        /// </param>
        public PipeConnector(Action<string> receiveCallback, string endpointPath = null)
        {
            PreCondition.AssertNotNull(receiveCallback, nameof(receiveCallback));

            _endpointPath = endpointPath;
            _receiveCallback = receiveCallback;
            _cancellationSource = new CancellationTokenSource();
            // Runs as a long-running task because the accept loop blocks for the whole lifetime of
            // the connector.
            _task = Task.Factory.StartNew(
                () => DoStart(_cancellationSource.Token),
                TaskCreationOptions.LongRunning);
        }

        /// <summary> Cancels the token. </summary>
        public void Dispose()
        {
            // Cancelling stops the pending WaitForConnectionAsync; the readers are disposed before
            // waiting, so their reads end.
            _cancellationSource.Cancel();
            _pipeReaders.ForEach(r => r.Dispose());
            Task.WaitAny(_task);
        }

        private void DoStart(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // A new server instance is created for every client. Message mode lets readers
                // detect message boundaries.
                var pipe = new NamedPipeServerStream(
                    _endpointPath,
                    PipeDirection.In,
                    NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Message,
                    PipeOptions.Asynchronous,
                    1024,
                    1024);
                try
                {
                    Task.WaitAny(pipe.WaitForConnectionAsync(cancellationToken));

                    if (!cancellationToken.IsCancellationRequested)
                    {
                        // The reader takes ownership of the pipe. The list is only appended to and
                        // is not synchronised with Dispose.
                        _pipeReaders.Add(new PipeReader(pipe, cancellationToken, _receiveCallback));
                    }
                }
                catch (ObjectDisposedException e)
                {
                    EventLogWriter.WriteException("The pipe is closed.", e);
                }
                catch (IOException e)
                {
                    EventLogWriter.WriteException("The pipe connection broke.", e);
                }
            }
        }
    }
}
