/*
 * Wraps an IPv4 TCP client socket as a port. Open connects to the configured endpoint and starts a
 * background thread that reads blocks of up to 104 bytes and hands each block to the registered
 * observer. Receive instead reads one block on the caller's thread. Close cancels the thread's
 * token, shuts down and closes the socket, and waits briefly for the thread. Open and Close are
 * synchronized on the instance, and the receive thread calls Close itself when a read fails
 * without cancellation.
 */
namespace Garlario.CID.Base.Communication.Port.Ethernet
{
    using System;
    using System.Linq;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Threading;

    using Garlario.CID.API.Shared.Exceptions;
    using Garlario.CID.Base.Communication.Port.Ethernet.Configuration;
    using Garlario.CID.Base.Communication.Shared;
    using Garlario.CID.Base.Communication.Shared.Win32;
    using Garlario.MAP.Contracts.Services.Logging;

    /// <summary>
    /// Implementation of the <see cref="IPort"/> interface for Ethernet connections
    /// </summary>
    public class EthernetPort : MarshalByRefObject, IPort
    {
        /// <summary>
        /// Created once per port and not recreated by Open, so reopening after Close reuses this
        /// same instance.
        /// </summary>
        private readonly ISocket _socket;

        /// <summary>
        /// Single observer notified by the receive thread; while it is null, received data is only
        /// logged.
        /// </summary>
        private IPortObserver _localObserver;

        /// <summary>
        /// Last receive thread started by Open; Close waits at most 200 ms for it.
        /// </summary>
        private Thread _receiveThread;

        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// Cancelled by Close and Dispose; Open replaces it once cancelled so a new receive loop
        /// does not exit immediately.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set by Dispose so that later calls return at once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Get this ports id
        /// </summary>
        public ConnectionId Id { get; }

        /// <summary>
        /// Get the configuration of this port
        /// </summary>
        private EthernetConfiguration Configuration { get; }

        /// <summary>
        /// Indicates if connection is established or not.
        /// </summary>
        public bool Online => IsSocketConnected();

        /// <summary>
        /// Checks whether the socket is still connected.
        /// </summary>
        private bool IsSocketConnected()
        {
            // Connected is checked first: after Close the socket is disposed and Poll would throw.
            return _socket.Connected && (!_socket.Poll(1000, SelectMode.SelectRead) || _socket.Available > 0);
        }

        /// <inheritdoc />
        public IPortObserver PortObserver => _localObserver;

        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetPort"/> class. 
        /// </summary>
        /// <param name="id">The id of the port.</param>
        /// <param name="configuration">The configuration of the port.</param>
        /// <param name="loggingChannelFactory">The factory creating the logging channel.</param>
        public EthernetPort(ConnectionId id, EthernetConfiguration configuration, ILoggingChannelFactory loggingChannelFactory)
        {
            Id = id;
            Configuration = configuration;
            _loggingChannel = loggingChannelFactory.CreateChannel(GetType());
            // The port creates and owns this socket and disposes it in Dispose.
            _socket = new SocketWrapper(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp), _loggingChannel);
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Takes a ready logging channel and socket instead of building them, so any ISocket
        /// implementation can be supplied.
        /// </summary>
        internal EthernetPort(ConnectionId id, EthernetConfiguration configuration, ILoggingChannel loggingChannel, ISocket socket)
        {
            Id = id;
            Configuration = configuration;
            _loggingChannel = loggingChannel;
            _socket = socket;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Close()
        {
            // Closing a port that is not online only logs; nothing is cancelled, shut down or
            // closed.
            if (!Online)
            {
                _loggingChannel.Log(() => $"Port has already been closed", data => data.Add("ID", Id));
            }
            else
            {
                try
                {
                    _loggingChannel.Log(() => $"Close port with ip {Configuration.GetIpEndpoint()}", Severity.Informational);
                    // Cancelling before Shutdown makes the receive thread's failing Receive see a
                    // cancelled token, so it neither reports an error nor calls Close again.
                    _cancellationTokenSource.Cancel();
                    _socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception e)
                {
                    _loggingChannel.Log(() => $"Failed to close port {Configuration.GetIpEndpoint()}", data => data.Add(e), Severity.Error);
                    throw;
                }
                finally
                {
                    // Runs even when Shutdown threw, so the socket is closed before the exception
                    // propagates.
                    _socket.Close();
                    // Close returns after 200 ms even if the receive thread has not exited by
                    // then.
                    _receiveThread?.Join(200);

                    _loggingChannel.Log(() => "Port closed", Severity.Informational);
                }
            }
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Open()
        {
            try
            {
                if (Online)
                {
                    _loggingChannel.Log(() => $"Port is already open", data => data.Add("ID", Id));
                }
                else
                {
                    _loggingChannel.Log(() => $"Opening port with ip {Configuration.GetIpEndpoint()}", Severity.Informational);
                    _socket.Connect(Configuration.GetIpEndpoint());

                    _loggingChannel.Log(() => $"Opened port", Severity.Informational);

                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        // Close cancelled the last receive thread; the new one gets a fresh token.
                        _cancellationTokenSource.Dispose();
                        _cancellationTokenSource = new CancellationTokenSource();
                    }

                    // Captured on the calling thread so the receive thread's ActivityBlock runs
                    // under the caller's activity.
                    var currentActivityId = Activity.Current;
                    // A background thread does not keep the process alive; it is named after the
                    // port id.
                    _receiveThread = new Thread(() => ReveiveThreadMethod(_cancellationTokenSource.Token, currentActivityId))
                    {
                        IsBackground = true,
                        Priority = ThreadPriority.AboveNormal,
                        Name = $"{Id}"
                    };

                    _receiveThread.Start();
                }
            }
            catch (Exception e)
            {
                _loggingChannel.Log(() => $"Failed to open port", data => data.Add(e), Severity.Error);
                // Any failure, including a refused connection, is rethrown with the
                // InvalidArguments code together with the original exception.
                throw new PortException(PortException.ErrorCode.InvalidArguments, e);
            }
        }

        /// <inheritdoc />
        public FileData Receive()
        {
            // A single Receive may fill only part of this buffer; the returned count, not the
            // buffer length, tells how many bytes are valid.
            var readBuffer = new Byte[104]; //64bytes as a packet + 8 bytes header + 32 bytes data
            int numberOfBytesRead;
            try
            {
                // Any failure here, including a read on a closed socket, is rethrown as a
                // PortException with the IoError code.
                numberOfBytesRead = _socket.Receive(readBuffer);
                LogReceivedData(readBuffer.ToArray(), numberOfBytesRead);
                _loggingChannel.Log(() => $"Received {numberOfBytesRead} bytes.");
            }
            catch (Exception exception)
            {
                _loggingChannel.Log(() => "Exception occurred while receiving data.", data => data.Add(exception), Severity.Error);

                throw new PortException(PortException.ErrorCode.IoError, exception);
            }
            // The whole buffer travels with the count; for example, a 10-byte read yields a
            // 104-byte array whose first 10 bytes are valid.
            return new FileData(readBuffer, Convert.ToUInt32(numberOfBytesRead));
        }

        /// <summary>
        /// Reads blocks until the port goes offline or the token is cancelled, forwarding each
        /// block to the observer.
        /// </summary>
        private void ReveiveThreadMethod(CancellationToken cancellationToken, ActivityId activityId)
        {
            using (new ActivityBlock(activityId, $"MAP Base - EthernetPort - ReveiveThread"))
            {
                _loggingChannel.Log(() => "Start receive thread");
                try
                {
                    // Online is evaluated again on each pass, so a connection the peer has closed
                    // ends the loop at the next check.
                    while (Online && !cancellationToken.IsCancellationRequested)
                    {
                        var readBuffer = new Byte[104]; //64bytes as a packet + 8 bytes header + 32 bytes data
                        var numberOfBytesRead = _socket.Receive(readBuffer);
                        LogReceivedData(readBuffer.ToArray(), numberOfBytesRead);
                        _loggingChannel.Log(() => $"Received {numberOfBytesRead} bytes.");
                        // A new buffer is allocated on each pass, so the observer may keep the
                        // array it receives.
                        _localObserver?.OnDataReceived(this, readBuffer, Convert.ToUInt32(numberOfBytesRead));
                    }
                }
                catch (Exception exception)
                {
                    // A cancelled token means Close or Dispose caused the failure, so it counts as
                    // a normal exit and the observer is not told.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        _loggingChannel.Log(() => "Exception occurred while receiving data. Abort receive loop and closing port.", data => data.Add(exception), Severity.Error);
                        _localObserver?.OnExceptionOccurred(this, exception);
                        // Closes the port after the observer has been told, so Online becomes
                        // false and the loop is not restarted.
                        Close();
                    }
                }
                _loggingChannel.Log(() => "Exit receive thread");
            }
        }

        /// <summary>
        /// Logs only the bytes actually read, for example the first 10 of the 104-byte buffer; a
        /// zero-byte read produces no entry.
        /// </summary>
        private void LogReceivedData(byte[] readBuffer, int numberOfBytesRead)
        {
            if (numberOfBytesRead > 0)
            {
                _loggingChannel.Log(() => "Data received from Port", data =>
                {
                    data.Add("Port", Configuration.GetIpEndpoint());
                    LogDataHelper.ToBinaryLogData(data, "Data", readBuffer.Take(numberOfBytesRead).ToArray());
                }, Severity.Informational);
            }
        }

        /// <inheritdoc />
        public void Send(FileData fileData)
        {
            // A port that is not online throws before any attempt to write.
            if (!Online)
            {
                throw new PortException(PortException.ErrorCode.PortIsClosedNoExceptionForIcp);
            }
            try
            {
                _loggingChannel.Log(() => $"Sending data to Port", data =>
                {
                    data.Add("Port", Configuration.GetIpEndpoint());
                    data.ToBinaryLogData("Data", fileData.Data);
                }, Severity.Informational);
                _socket.Send(fileData.Data);
            }
            catch (SocketException exception)
            {
                // Only socket errors are caught here, so Send returns normally after such a failed
                // write; other exceptions reach the caller.
                _loggingChannel.Log(() => $"Error while writing to port.", data => data.Add(exception), Severity.Error);
            }
        }
        /// <summary>
        /// Cancels the receive loop and disposes the socket and the token source.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls do nothing, and managed members are released only when
        /// called with true.
        /// </summary>
        private void Dispose(bool disposeManagedResources)
        {
            if (_disposed)
            {
                return;
            }
            if (disposeManagedResources)
            {
                // Cancelling first lets a receive thread that fails on the disposed socket exit
                // without calling Close.
                _cancellationTokenSource.Cancel();
                _socket?.Dispose();
                _cancellationTokenSource.Dispose();
            }

            _disposed = true;
        }

        /// <inheritdoc />
        public void Register(IPortObserver observer)
        {
            // Replaces any previous observer, since only one is held.
            _localObserver = observer;
        }

        /// <inheritdoc />
        public void Unregister(IPortObserver observer)
        {
            // Clears only when the same observer is passed, so unregistering an older observer
            // does not remove a newer one.
            if (_localObserver == observer)
            {
                _localObserver = null;
            }
        }
    }
}
