/*
 * Collects the bytes of one server-side pipe connection on a background task and passes each
 * complete message to a callback as a UTF-8 string. Reading continues until the token is cancelled
 * or the client disconnects, and Dispose closes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.MAP.Services.Logging.Service.PipeConnection
{
    /// <summary>
    ///     Reads data from a given named pipe.
    /// </summary>
    internal class PipeReader : IDisposable
    {
        /// <summary>
        /// A message larger than this arrives over several reads; for example, 10,000 bytes come in
        /// as 4096, 4096 and 1808.
        /// </summary>
        private const int BufferSizeInBytes = 4096;
        private readonly byte[] _data;
        /// <summary>
        /// Accumulates the chunks of the current message until the pipe reports it complete.
        /// </summary>
        private readonly List<byte> _fullData;
        private readonly Action<string> _receiveCallback;
        private PipeStream _pipeStream;

        public PipeReader(
            PipeStream pipeStream,
            CancellationToken cancellationToken,
            Action<string> receiveCallback)
        {
            _pipeStream = pipeStream;
            _data = new byte[BufferSizeInBytes];
            _fullData = new List<byte>();
            _receiveCallback = receiveCallback;

            // do not await the next call
            Task.Factory.StartNew(() => Read(cancellationToken).Wait());
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _pipeStream?.Dispose();
            _pipeStream = null;
        }

        private async Task Read(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                var numberOfBytesRead = await _pipeStream.ReadAsync(
                        _data,
                        0,
                        BufferSizeInBytes,
                        cancellationToken)
                    .ConfigureAwait(false);

                // A zero-byte read means the client closed its end, which ends the loop.
                if (HasClientDisconnected(numberOfBytesRead) || _pipeStream == null)
                {
                    return;
                }

                _fullData.AddRange(_data.Take(numberOfBytesRead));

                // The callback runs only at the last chunk of a message, so it always receives
                // whole messages.
                if (_pipeStream.IsMessageComplete)
                {
                    OnMessageComplete();
                }
            }
        }

        private void OnMessageComplete()
        {
            // Decoding the joined bytes rather than each chunk keeps a multi-byte character that
            // was split across reads intact.
            var message = Encoding.UTF8.GetString(_fullData.ToArray());
            _receiveCallback.Invoke(message);

            Array.Clear(_data, 0, BufferSizeInBytes);
            _fullData.Clear();
        }

        private static bool HasClientDisconnected(int numberOfBytesRead) => numberOfBytesRead == 0;
    }
}
