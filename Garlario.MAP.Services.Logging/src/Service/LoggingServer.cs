/*
 * Receives log messages over a named pipe on a dedicated long-running task and passes each message
 * to the server log writer. Start must come before Stop, and Stop before Dispose. Stop cancels the
 * token and blocks until the task ends, and the task's end closes the pipe connector as the using
 * block exits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Services.Logging.Client.ServiceClient;
using Garlario.MAP.Services.Logging.Service.PipeConnection;

namespace Garlario.MAP.Services.Logging.Service
{
    internal class LoggingServer : ILoggingServer, IDisposable
    {
        private CancellationTokenSource _cancellationTokenSource;
        private Task _task;
        private readonly IServerLogWriter _serverLogWriter;
        private readonly string _pipeName;
        private readonly object _messageLock = new object();

        public LoggingServer([NotNull] IServerLogWriter serverLogWriter)
        {
            _pipeName = NamedPipeServiceConnection.DefaultPipeName;
            _serverLogWriter = serverLogWriter;
        }

        internal LoggingServer(IServerLogWriter serverLogWriter, string pipeName)
        {
            _pipeName = pipeName;
            _serverLogWriter = serverLogWriter;
        }

        public void Start()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _task = Task.Factory.StartNew(() =>
                {
                    DoStart(_cancellationTokenSource.Token);
                },
                TaskCreationOptions.LongRunning);
        }

        public void Stop()
        {
            _cancellationTokenSource.Cancel();
            Task.WaitAny(_task);
        }

        private void DoStart(CancellationToken cancellationToken)
        {
            // Messages reach Process under a lock, so the writer sees one message at a time even
            // if the connector calls back from several threads. The thread itself only waits,
            // checking for cancellation every 100 ms, so Stop can take about that long to return.
            using (new PipeConnector(msg =>
            {
                lock (_messageLock)
                {
                    _serverLogWriter.Process(msg);
                }
            }, _pipeName))
            {
                // While cancellationToken is not set lets the thread run
                while (!cancellationToken.IsCancellationRequested)
                {
                    // Using 100ms as waiting interval to optimize CPU time
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // Task.Dispose requires the task to have finished, which a preceding Stop ensures.
            _cancellationTokenSource?.Dispose();
            _task?.Dispose();
        }
    }
}
